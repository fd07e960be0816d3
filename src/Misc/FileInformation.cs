/*
 * Holds a file path, deriving the extension from the path text alone and the size from the COM
 * helper, which is queried afresh on every read of Length.
 */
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
            // GetExtension keeps the dot, so "a.txt" gives ".txt"; a name without a dot gives "".
            get { return System.IO.Path.GetExtension(FullName); }
        }

        /// <summary>
        /// In bytes.
        /// </summary>
        public long Length
        {
            get { return Convert.ToInt64(COMHelper.SysUtils.GetFileSize(FullName)); }
        }
    }
}
