using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PCSpeedUp
{
    /// <summary>
    /// Update metadata for the tool: version, download location, silent flag and changelog lines.
    /// </summary>
    [DataContract]
    public class UpdateOptions
    {
        public string VersionNumber { get; set; }
        public string DownloadLocation { get; set; }
        public bool Silent { get; set; }
        public List<string> Changelog { get; set; }
    }
}
