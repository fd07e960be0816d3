/*
 * Records what starts with Windows under scan _scanID: first each registry location, then each
 * startup folder listed by DB.GetStartupLocations, then every subkey of the Services key. Where an
 * entry names a program file, GetApplicationDetails resolves its command line and records the
 * file's size, SHA-256 hash and version data, and the entry is saved. Cancellation is checked
 * before each location, folder or service, and progress is reported after each one as a share of
 * their total. Errors on a single entry are logged and skipped; others, as when a key or folder
 * can't be listed, end the scan and are logged and reported.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;
using Environment = PCSpeedUp.Misc.Environment;

namespace PCSpeedUp.Scanners
{
    /// <summary>
    /// Records in the scan what starts with Windows: the values of the registry startup locations,
    /// the files of the startup folders and the services, each with the details of its program
    /// file. A startup value whose program file no longer exists is reported as a value to delete.
    /// </summary>
    public class StartupScanner : ScannerBase
    {
        /// <summary>
        /// Owned by the caller and filled in place: it gets one problem for each registry startup
        /// value whose program file can't be found.
        /// </summary>
        private ObservableCollection<RegistryProblem> _collection;
        private BackgroundWorker _worker;
        /// <summary>
        /// Its Cancel is set when the worker asks to stop, so the BackgroundWorker finishes as
        /// cancelled.
        /// </summary>
        private DoWorkEventArgs _dwea;
        /// <summary>
        /// Every startup and service row saved by this scanner is filed under this scan ID.
        /// </summary>
        private long _scanID;

        private string servicesKeyName = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services";

        public StartupScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection, long scanID)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
            _scanID = scanID;
        }

        public void Scan()
        {
            try
            {
                string[] keyNames = DB.GetStartupLocations((int)LocationType.Registry);
                string[] folders = DB.GetStartupLocations((int)LocationType.File);
                string[] services = RegistryHelper.GetSubKeyNames(servicesKeyName);
                int currentItem = 0;
                // When all three lists are empty no loop runs, so the division by totalItems never
                // happens. Example: with 3 items the integer steps are 1*100/3 = 33, then 66, then
                // 100.
                int totalItems = keyNames.Length + folders.Length + services.Length;

                foreach (string keyName in keyNames)
                {
                    // Checked only between items, so an item that has already started runs to its
                    // end before the scan stops.
                    if (_worker.CancellationPending)
                    {
                        _dwea.Cancel = true;
                        return;
                    }
                    ScanRegistryLocation(keyName);
                    _worker.ReportProgress((++currentItem) * 100 / totalItems);
                }

                foreach (string folder in folders)
                {
                    if (_worker.CancellationPending)
                    {
                        _dwea.Cancel = true;
                        return;
                    }
                    // Variables in the folder location are expanded first, so the location saved
                    // with its files is the expanded path, in lower case.
                    ScanFolderLocation(Environment.ExpandEnvironmentVariables(folder));
                    _worker.ReportProgress((++currentItem) * 100 / totalItems);
                }

                foreach (string service in services)
                {
                    if (_worker.CancellationPending)
                    {
                        _dwea.Cancel = true;
                        return;
                    }
                    ScanService(service);
                    _worker.ReportProgress((++currentItem) * 100 / totalItems);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Saves one startup row for each value of the key that holds a non-empty string.
        /// </summary>
        private void ScanRegistryLocation(string keyName)
        {
            // DB.GetStartupActions compares the location in lower case.
            LocationDetails location = new LocationDetails { Path = keyName.ToLower(), Type = LocationType.Registry, ID = -1 };

            foreach (string valueName in RegistryHelper.GetValueNames(keyName))
            {
                try
                {
                    object valueData = null;
                    RegistryValueKind valueKind = RegistryValueKind.Unknown;
                    // The value is read unexpanded, so ValueData keeps any variables as stored; a
                    // non-string kind fails the as-string test and is skipped like an empty one.
                    if (!RegistryHelper.GetValueAndKind(keyName, valueName, RegistryValueOptions.DoNotExpandEnvironmentNames, out valueData, out valueKind) || string.IsNullOrEmpty(valueData as string))
                        continue;

                    string commandLine = (string)valueData;
                    // The location's ID is looked up lazily, on the first value that is kept, so a
                    // key with no usable values never calls GetLocationID; the same
                    // LocationDetails object is shared by all of the key's startups.
                    if (location.ID == -1)
                        location.ID = DB.GetLocationID(location);

                    StartupApplication startup = new StartupApplication();
                    startup.LocationDetails = location;
                    startup.StartupDetails = new StartupDetails { ValueName = valueName, ValueData = commandLine, ValueType = valueKind.ToString() };
                    startup.StartupDetails.ID = DB.GetStartupID(startup.StartupDetails);

                    // A value whose file is missing is reported as a value to delete, and its
                    // startup row is still saved, with ApplicationDetails left null.
                    if (Utils.FileWithArgumentsExists(commandLine))
                    {
                        startup.ApplicationDetails = GetApplicationDetails(commandLine, false);
                    }
                    else
                    {
                        ProblemsHelper.AddRegistryProblem(_collection, "SYSTEM", Strings.InvalidFile,
                            keyName, valueName, valueKind, null, commandLine, RegistryProblem.ActionType.DeleteValue);
                    }

                    DB.SaveScanStartupApplication(_scanID, startup);
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogException(ex);
                }
            }
        }

        private void ScanFolderLocation(string folder)
        {
            // The same lazy lookup as for registry keys: the ID stays -1 until a file other than
            // desktop.ini turns up.
            LocationDetails location = new LocationDetails { Path = folder.ToLower(), Type = LocationType.File, ID = -1 };

            foreach (FileInformation file in new DirInfo(folder).EnumerateFiles())
            {
                try
                {
                    // Keeps the text after the last backslash, e.g. D:\Startup\tool.exe gives
                    // tool.exe; with no backslash, LastIndexOf gives -1 and the whole name is
                    // kept.
                    string fileName = file.FullName.Substring(file.FullName.LastIndexOf('\\') + 1);
                    // Windows keeps the folder's own settings there.
                    if (string.Equals(fileName, "desktop.ini", StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (location.ID == -1)
                        location.ID = DB.GetLocationID(location);

                    StartupApplication startup = new StartupApplication();
                    startup.LocationDetails = location;
                    // ValueType is "Shortcut" for every file in the folder, whatever its
                    // extension.
                    startup.StartupDetails = new StartupDetails { ValueName = fileName, ValueData = file.FullName, ValueType = "Shortcut" };
                    startup.StartupDetails.ID = DB.GetStartupID(startup.StartupDetails);
                    // A shortcut is not the program it starts, and its target is not read here:
                    // its details stay null.
                    if (!fileName.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
                        startup.ApplicationDetails = GetApplicationDetails(file.FullName, false);

                    DB.SaveScanStartupApplication(_scanID, startup);
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogException(ex);
                }
            }
        }

        private void ScanService(string service)
        {
            try
            {
                string keyName = servicesKeyName + @"\" + service;
                // Read unexpanded, like the registry startup values; GetApplicationDetails expands
                // the variables itself.
                string imagePath = RegistryHelper.GetValue(keyName, "ImagePath", null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string;
                object type = RegistryHelper.GetValue(keyName, "Type", null);
                // Both Type and Start must be integers. Example: Type 0x10 (own process) & 0x30 is
                // nonzero and the service is kept, while 0x1 (kernel driver) & 0x30 is 0 and it is
                // skipped. Start is only required to exist, so disabled services are saved too.
                object start = RegistryHelper.GetValue(keyName, "Start", null);

                // Only services that run a program of their own or a shared one (SERVICE_WIN32,
                // 0x30); drivers are not programs.
                if (string.IsNullOrEmpty(imagePath) || !(type is int) || !(start is int) || ((int)type & 0x30) == 0)
                    return;

                ServiceApplication serviceApplication = new ServiceApplication();
                serviceApplication.ServiceDetails = new ServiceDetails { SubKeyName = service, ImagePath = imagePath, Type = (int)type, Start = (int)start };
                serviceApplication.ServiceDetails.ID = DB.GetServiceID(serviceApplication.ServiceDetails);
                // May be null when the image path can't be resolved to a file; the service row is
                // saved anyway.
                serviceApplication.ApplicationDetails = GetApplicationDetails(imagePath, true);

                DB.SaveScanServiceApplication(_scanID, serviceApplication);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
        }

        /// <summary>
        /// Stores the details of the program file that a command line starts, and marks it to be
        /// sent as a background application. Null when the file can't be found or read.
        /// </summary>
        private static ApplicationDetails GetApplicationDetails(string commandLine, bool isService)
        {
            try
            {
                // As Utils.FileWithArgumentsExists does, arguments are dropped from the end until
                // what is left names a file, found as given or in the search path.
                char[] trimValues = new char[] { '"', ' ' };
                string path = Environment.ExpandEnvironmentVariables(commandLine).Trim(trimValues);
                string fileName;
                while (!Utils.SearchPath(path, null, out fileName))
                {
                    // With no space left to cut, no prefix of the command line names a file, and
                    // null is returned without logging.
                    if (!path.Contains(" "))
                        return null;
                    // Example: "C:\Program Files\App\app.exe" /min is trimmed to C:\Program
                    // Files\App\app.exe" /min, which is not found; cutting at the last space and
                    // trimming again gives C:\Program Files\App\app.exe, which SearchPath finds.
                    path = path.Substring(0, path.LastIndexOf(' ')).Trim(trimValues);
                }

                // The path under which this machine's file functions open the file.
                fileName = COMHelper.SysUtils.GetFullPathName(fileName);

                // From here on, any failure, such as a file that can't be opened, is logged by the
                // catch and gives null.
                FileVersionInfo version = FileVersionInfo.GetVersionInfo(fileName);
                ApplicationDetails details = new ApplicationDetails();
                details.FileLength = new FileInfo(fileName).Length;
                using (FileStream stream = File.OpenRead(fileName))
                using (SHA256 sha = SHA256.Create())
                {
                    // SHA-256 over the whole file, Base64-encoded: the 32-byte hash becomes 44
                    // characters.
                    details.FileHash = Convert.ToBase64String(sha.ComputeHash(stream));
                }
                details.CompanyName = version.CompanyName;
                details.ProductName = version.ProductName;
                details.ProductVersion = version.ProductVersion;
                details.FileVersion = version.FileVersion;
                details.FileDescription = version.FileDescription;
                details.Language = version.Language;

                // When GetApplicationID gives -1, GetSentApplicationID is skipped, but the details
                // are still returned.
                details.ID = DB.GetApplicationID(details);
                if (details.ID != -1)
                    DB.GetSentApplicationID(details.ID, commandLine, isService);

                return details;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }

            return null;
        }
    }
}
