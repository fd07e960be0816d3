/*
 * Plain record of one drive's sizes, speed and cache state, shown as its name with total and, in
 * parentheses, free gigabytes.
 */
namespace PCSpeedUp.Database
{
    public class DBDriveInfo
    {
        public string Name { get; set; }
        public long TotalSize;
        public long FreeSize;
        public string FileSystem;
        public string Type;
        public int Speed;
        public double AccessTime;

        public bool CacheInstalled;
        public long CacheSize;
        public long CacheUsage;
        public string GUID;

        public override string ToString()
        {
            // Index 2 is total and index 1 is free, each divided by 1024 three times: Name "C",
            // 536870912000 total and 128849018880 free bytes give "C: 500.0 (120.0) GB".
            return string.Format("{0}: {2:0.0} ({1:0.0}) GB", Name, FreeSize/1024.0/1024/1024,
                                 TotalSize/1024.0/1024/1024);
        }
    }
}
