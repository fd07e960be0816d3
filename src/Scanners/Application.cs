/*
 * Plain data holders for programs found by a scan. StartupApplication and ServiceApplication each
 * bundle a LocationDetails that says where the entry was found, their own entry fields, and an
 * ApplicationDetails that describes the program file. None of these classes contains logic; other
 * code fills and reads the properties. Each part carries its own long ID.
 */
using System;


namespace PCSpeedUp.Scanners
{
    public class StartupApplication
    {
        public LocationDetails LocationDetails { get; set; }
        public StartupDetails StartupDetails { get; set; }
        public ApplicationDetails ApplicationDetails { get; set; }
    }

    public class ServiceApplication
    {
        public LocationDetails LocationDetails { get; set; }
        public ServiceDetails ServiceDetails { get; set; }
        public ApplicationDetails ApplicationDetails { get; set; }
    }

    public class LocationDetails
    {
        public long ID { get; set; }
        public string Path { get; set; }
        public LocationType Type { get; set; }
    }

    public class StartupDetails
    {
        public long ID { get; set; }
        public string ValueName { get; set; }
        public string ValueData { get; set; }
        /// <summary>
        /// The type is kept as text rather than an enum, so whatever type name the caller supplies
        /// is stored unchanged.
        /// </summary>
        public string ValueType { get; set; }
    }

    public class ServiceDetails
    {
        public long ID { get; set; }
        public string SubKeyName { get; set; }
        public string ImagePath { get; set; }
        public int Type { get; set; }
        public int Start { get; set; }
    }

    public class ApplicationDetails
    {
        public long ID { get; set; }
        public string FileVersion { get; set; }
        public string FileDescription { get; set; }
        public long FileLength { get; set; }
        public string FileHash { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string CompanyName { get; set; }
        public string Language { get; set; }
    }
}
