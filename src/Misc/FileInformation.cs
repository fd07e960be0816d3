using System;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// A file found by DirInfo
    /// </summary>
    public class FileInformation
    {
        public FileInformation(string path)
        {
            FullName = path;
        }

        public string FullName { get; private set; }

        public string Extension
        {
            get { return System.IO.Path.GetExtension(FullName); }
        }
    }
}
