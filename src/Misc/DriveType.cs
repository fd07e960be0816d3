namespace PCSpeedUp.Misc
{
    /// <summary>
    /// Numbering matches System.IO.DriveType, so a numeric value received from elsewhere maps one
    /// to one.
    /// </summary>
    public enum DriveType
    {
        /// <summary>
        /// The type of drive is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The drive does not have a root directory.
        /// </summary>
        NoRootDirectory = 1,

        /// <summary>
        /// The drive is removable. For example, a USB flash drive.
        /// </summary>
        Removable = 2,

        /// <summary>
        /// The drive is a fixed disk. For example, a USB hard drive.
        /// </summary>
        Fixed = 3,

        /// <summary>
        /// The drive is a network drive.
        /// </summary>
        Network = 4,

        /// <summary>
        /// The drive is an optical disc device such as a CD or DVD-ROM.
        /// </summary>
        CDRom = 5,

        /// <summary>
        /// The drive is a RAM disk.
        /// </summary>
        Ram = 6
    }
}
