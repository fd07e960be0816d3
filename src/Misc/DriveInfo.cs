using System;
using System.Collections.Generic;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// A drive of the computer, as the COM helper sees it
    /// </summary>
    public class DriveInfo
    {
        private DriveInfo(string name)
        {
            Name = name;
            DriveType = (DriveType)COMHelper.SysUtils.GetDriveType(name);
        }

        /// <summary>
        /// The root, e.g. "C:\"
        /// </summary>
        public string Name { get; private set; }

        public DriveType DriveType { get; private set; }

        public DirInfo RootDirectory
        {
            get { return new DirInfo(Name); }
        }

        /// <summary>
        /// Every drive letter that has a root directory
        /// </summary>
        public static DriveInfo[] GetDrives()
        {
            List<DriveInfo> drives = new List<DriveInfo>();
            for (char letter = 'A'; letter <= 'Z'; letter++)
            {
                DriveInfo drive = new DriveInfo(letter + @":\");
                if (drive.DriveType != DriveType.NoRootDirectory)
                    drives.Add(drive);
            }
            return drives.ToArray();
        }
    }
}
