/*
 * Checks the machine for traces of the browser toolbars listed in the database and records each
 * trace as a BrowserExtensionProblem, both in the caller's collection and in the database. Scan
 * sets the registry view once through CheckArchitecture, loads the list, then passes each entry to
 * CheckExtension. By browser type, CheckExtension probes registry keys and values, Firefox profile
 * folders or uninstall commands. Every hit goes through AddDetectedToolbar, which builds the
 * problem and splits "key;valueName" locations. A "{0}" in a location is replaced with bit64, so
 * on non-x86 systems keys are read under Wow6432Node, with several cases falling back to the
 * native key.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;

namespace PCSpeedUp.Scanners
{
    public class ToolbarsScanner : ScannerBase
    {
        private readonly ObservableCollection<BrowserExtensionProblem> _toolbarCollection;
        /// <summary>
        /// Replaced on each Scan by the database list; each entry supplies a location pattern, a
        /// browser type and a name.
        /// </summary>
        private ObservableCollection<BrowserExtensionProblem> _blackToolbarCollection;

        private readonly BackgroundWorker _worker;
        private readonly DoWorkEventArgs _dwea;
        /// <summary>
        /// Set by CheckArchitecture and substituted for every "{0}" in locations: empty on x86 and
        /// Wow6432Node\ otherwise.
        /// </summary>
        private string bit64;
        /// <summary>
        /// The IE branch of CheckExtension looks up a value under this key, named by what SplitKey
        /// yields; "{0}" is replaced with bit64.
        /// </summary>
        private string toolbarIEKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\{0}Microsoft\Internet Explorer\Toolbar";

        public ToolbarsScanner(BackgroundWorker worker, DoWorkEventArgs dwea,
                               ObservableCollection<BrowserExtensionProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _toolbarCollection = collection;
        }


        public bool Scan()
        {
            try
            {
                // Cancellation before any work returns false, the same result as a failed scan.
                if (_worker.CancellationPending)
                {
                    _dwea.Cancel = true;
                    return false;
                }
                // Must run before the loop, since every location lookup replaces "{0}" with bit64.
                CheckArchitecture();
                     
				
                _blackToolbarCollection = DB.GetToolbarList();

                // With zero entries the loop never runs, so the progress division by totalScanned
                // is never reached.
                var totalScanned = _blackToolbarCollection.Count;

                var scannedKeys = 0;

                foreach (BrowserExtensionProblem extension in _blackToolbarCollection)
                {
                    CheckExtension(extension.Location, extension.TypeOfBrowser, extension.Name);
                    // Progress counts entries checked, so the third of twelve reports 25. A
                    // cancellation seen in CheckExtension makes the remaining calls return at
                    // once, and Scan still returns true.
                    _worker.ReportProgress((++scannedKeys)*100/totalScanned);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including one from the database, ends the scan with false;
                // entries already found stay in the collection.
                Logger.Instance.LogException(e);
                return false;
            }
        }

        private void CheckArchitecture()
        {
            try
            {
                var architecture = RegistryHelper.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment", "PROCESSOR_ARCHITECTURE");
                // Any value not containing "x86", such as "AMD64", selects Wow6432Node\.
                if(architecture.ToString().Contains("x86"))
                {
                    bit64 = string.Empty;
                }
                else
                {
                    bit64 = @"Wow6432Node\";
                }
            }
            catch (Exception e)
            {
                // On any exception, the native paths are used, as on x86.
                Logger.Instance.LogException(e);
                bit64 = string.Empty;
            }
        }

        /// <summary>
        /// Looks up one listed entry and adds a problem for each trace it finds; what the location
        /// means depends on the browser type, as noted in each case.
        /// </summary>
        private void CheckExtension(string location, BrowserType browserType, string toolbarName)
        {
            try
            {
                if (_worker.CancellationPending)
                {
                    _dwea.Cancel = true;
                    return;
                }
                object value;
                switch (browserType)
                {
                    case BrowserType.Chrome:
                        {
                            // For Chrome the location is a key, and nothing is recorded unless
                            // that key holds a "path" value.
                            value = RegistryHelper.GetValue(location.Replace("{0}", bit64), "path", null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                            if (value != null)
                            {
                                // The file named by path is recorded only if it exists, but the
                                // key's values and the key itself are recorded either way.
                                if (Utils.FileExists(value.ToString()))
                                {
                                    AddDetectedToolbar(value.ToString(), BrowserType.Chrome, toolbarName, ExtensionType.FILE);
                                }
                                // Each value under the key becomes a "key;valueName" entry, and
                                // the key itself is then added as a key-only entry.
                                var valueNames = RegistryHelper.GetValueNames(location.Replace("{0}", bit64));
                                foreach (var valueName in valueNames)
                                {
                                    AddDetectedToolbar(string.Format("{0};{1}", location.Replace("{0}", bit64), valueName),
                                        BrowserType.Chrome, toolbarName, ExtensionType.REGISTRY);
                                }
                                AddDetectedToolbar(location.Replace("{0}", bit64), BrowserType.Chrome, toolbarName, ExtensionType.REGISTRY);
                            }
                        }
                        break;
                    case BrowserType.Firefox:
                        {
                            // For Firefox, a location of exactly two ';' parts is a key and a
                            // value name; anything else is treated as an extension folder or file
                            // name and searched for in every profile.
                            var parse = location.Replace("{0}", bit64).Split(new[] { ';' });
                            if (parse.Length == 2)
                            {
                                value = RegistryHelper.GetValue(parse[0], parse[1], null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                                if (value != null)
                                {
                                    AddDetectedToolbar(string.Format("{0};{1}", parse[0], parse[1]), BrowserType.Firefox,
                                        toolbarName, ExtensionType.REGISTRY);
                                }
                            }
                            else
                            {
                                DetectFirefoxExtensionPath(parse[0], toolbarName);
                            }
                                
                        }
                        break;
                    case BrowserType.IE:
                        {
                            // For IE, a location without ';' is a key whose values are enumerated.
                            if (!location.Contains(";"))
                            {
                                var valueNames = RegistryHelper.GetValueNames(location.Replace("{0}", bit64));
                                if (valueNames.Length > 0)
                                {
                                    foreach (var valueName in valueNames)
                                    {
                                        // Empty value names are skipped here; the key itself is
                                        // still added after the loop.
                                        if (!string.IsNullOrEmpty(valueName))
                                        {
                                            AddDetectedToolbar(string.Format("{0};{1}", location.Replace("{0}", bit64), valueName),
                                                BrowserType.IE, toolbarName, ExtensionType.REGISTRY);
                                        }
                                    }
                                    AddDetectedToolbar(location.Replace("{0}", bit64), BrowserType.IE, toolbarName, ExtensionType.REGISTRY);
                                }
                                else if(!string.IsNullOrEmpty(bit64))
                                {
                                    // The native key, with "{0}" removed, is tried only when the
                                    // redirected key has no values on a 64-bit system.
                                    valueNames = RegistryHelper.GetValueNames(location.Replace("{0}", string.Empty));
                                    if (valueNames.Length > 0)
                                    {
                                        foreach (var valueName in valueNames)
                                        {
                                            AddDetectedToolbar(string.Format("{0};{1}", location.Replace("{0}", string.Empty), valueName),
                                                BrowserType.IE, toolbarName, ExtensionType.REGISTRY);
                                        }
                                        AddDetectedToolbar(location.Replace("{0}", string.Empty), BrowserType.IE, toolbarName, ExtensionType.REGISTRY);
                                    }
                                }                                
                                string hkey, subkey, toolbarValueName;
                                // Whatever the lookups above found, the third part SplitKey
                                // returns from the location is looked up as a value name under
                                // toolbarIEKey; a match adds a "key;valueName" entry.
                                RegistryHelper.SplitKey(location.Replace("{0}", bit64), out hkey, out subkey, out toolbarValueName);
                                value = RegistryHelper.GetValue(toolbarIEKey.Replace("{0}", bit64), toolbarValueName, null,
                                    RegistryValueOptions.DoNotExpandEnvironmentNames);
                                if (value != null)
                                {
                                    AddDetectedToolbar(string.Format("{0};{1}", toolbarIEKey.Replace("{0}", bit64), toolbarValueName),
                                               BrowserType.IE, toolbarName, ExtensionType.REGISTRY);
                                }
                            }
                            else
                            {
                                // An IE location with ';' is a key and a value name; only the key
                                // part gets "{0}" replaced, and any other part count adds nothing.
                                var parse = location.Split(new[] { ';' });
                                if (parse.Length == 2)
                                {
                                    value = RegistryHelper.GetValue(parse[0].Replace("{0}", bit64), parse[1], null,
                                                                RegistryValueOptions.DoNotExpandEnvironmentNames);
                                    if (value != null)
                                    {
                                        AddDetectedToolbar(string.Format("{0};{1}", parse[0].Replace("{0}", bit64), parse[1]),
                                           BrowserType.IE, toolbarName, ExtensionType.REGISTRY);
                                    }
                                }
                            }
                        }
                        break;
                    case BrowserType.None:
                        {
                            // For None the location is an uninstall key; the item recorded is the
                            // command string itself, typed UNINSTALLER under BrowserType.IE.
                            value = RegistryHelper.GetValue(location.Replace("{0}", bit64), "QuietUninstallString", null,
                                                            RegistryValueOptions.DoNotExpandEnvironmentNames);
                            if (value != null)
                            {
                                AddDetectedToolbar(value.ToString(), BrowserType.IE, toolbarName, ExtensionType.UNINSTALLER);
                            }
                            else if (!string.IsNullOrEmpty(bit64))
                            {
                                // The native key is tried only on 64-bit systems;
                                // QuietUninstallString is checked under both views before falling
                                // back to UninstallString.
                                value = RegistryHelper.GetValue(location.Replace("{0}", string.Empty), "QuietUninstallString", null,
                                                            RegistryValueOptions.DoNotExpandEnvironmentNames);
                                if (value != null)
                                {
                                    AddDetectedToolbar(value.ToString(), BrowserType.IE, toolbarName, ExtensionType.UNINSTALLER);
                                }
                                else
                                {
                                    GetUninstallString(location, toolbarName, value);
                                }
                            }
                            else
                            {
                                // On x86 bit64 is empty, so GetUninstallString's first lookup
                                // already covers the only view.
                                GetUninstallString(location, toolbarName, value);
                            }
                        }
                        break;
                    default:
                        break;
                        
                }
                
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
        }

        /// <summary>
        /// Applies the same two-view lookup to UninstallString; the valueData passed in is
        /// overwritten before use, and nothing is added if neither view has the value.
        /// </summary>
        private void GetUninstallString(string location, string toolbarName, object valueData)
        {
            try
            {
                valueData = RegistryHelper.GetValue(location.Replace("{0}", bit64), "UninstallString", null,
                                                            RegistryValueOptions.DoNotExpandEnvironmentNames);
                if (valueData != null)
                {
                    AddDetectedToolbar(valueData.ToString(), BrowserType.IE, toolbarName, ExtensionType.UNINSTALLER);
                }
                else if(!string.IsNullOrEmpty(bit64))
                {
                    valueData = RegistryHelper.GetValue(location.Replace("{0}", string.Empty), "UninstallString", null,
                                                            RegistryValueOptions.DoNotExpandEnvironmentNames);
                    if (valueData != null)
                    {
                        AddDetectedToolbar(valueData.ToString(), BrowserType.IE, toolbarName, ExtensionType.UNINSTALLER);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
        }

        private void AddDetectedToolbar(string value, BrowserType browserType, string name, ExtensionType extType)
        {
            try
            {
                // New problems start in SCAN status and selected, unless the name contains either
                // of the two listed names.
                var prob = new BrowserExtensionProblem
                {
                    Location = value,
                    TypeOfBrowser = browserType,
                    Name = name,
                    ExtensionType = extType,
                    ExtensionStatus = Status.SCAN,
                    IsSelected = !name.Contains("AVG Security") && !name.Contains("McAfee SiteAdvisor")
                };
                
                // A location such as "HKEY_CURRENT_USER\Software\X;Y" gives KeyName
                // "HKEY_CURRENT_USER\Software\X" and ValueName "Y"; any other number of parts sets
                // only KeyName, from the first part.
                if (extType == ExtensionType.REGISTRY)
                {
                    var split = prob.Location.Split(new[] { ';' });
                    if (split.Length == 2)
                    {
                        prob.KeyName = split[0];
                        prob.ValueName = split[1];
                    }
                    else
                    {
                        prob.KeyName = split[0];
                    }
                }
                // The item is added to the in-memory collection before the database; if the
                // database call throws, the item stays in the collection and the exception is only
                // logged.
                _toolbarCollection.Add(prob);
                DB.AddDetectedToolbar(prob);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
        }

        private void DetectFirefoxExtensionPath(string extensionPath, string toolbarName)
        {
            try
            {
                // Searches every folder directly under Mozilla\Firefox\Profiles in the application
                // data folder, one level deep.
                var localSettings = Misc.Environment.GetFolderPath(Misc.Environment.SpecialFolder.ApplicationData);
                var profilesPath = System.IO.Path.Combine(localSettings, @"Mozilla\Firefox\Profiles");
                if (!string.IsNullOrEmpty(localSettings) && !string.IsNullOrEmpty(profilesPath))
                {
                    var pathOfProfiles = new DirInfo(profilesPath);
                    if (Utils.DirectoryExists(pathOfProfiles.FullName))
                    {
                        var subdirectories = pathOfProfiles.EnumerateDirectories("*", System.IO.SearchOption.TopDirectoryOnly);
                        foreach (var directory in subdirectories)
                        {
                            // extensionPath names a folder or file under each profile's extensions
                            // directory.
                            var folderLocation = System.IO.Path.Combine(directory.FullName, string.Format(@"extensions\{0}", extensionPath));
                            if (Utils.DirectoryExists(folderLocation))
                            {
                                // A matching folder is recorded first, then its own files, then
                                // every nested folder at any depth together with that folder's own
                                // files, so each file in the tree is recorded once.
                                AddDetectedToolbar(folderLocation, BrowserType.Firefox, toolbarName, ExtensionType.FOLDER);
                                var subfolder = new DirInfo(folderLocation);
                                var subfiles = subfolder.EnumerateFiles("*", System.IO.SearchOption.TopDirectoryOnly);
                                foreach (var subfile in subfiles)
                                {
                                    AddDetectedToolbar(subfile.FullName, BrowserType.Firefox, toolbarName, ExtensionType.FILE);
                                }
                                var subfolders = subfolder.EnumerateDirectories("*", System.IO.SearchOption.AllDirectories);
                                if(Utils.Count(subfolders) != 0)
                                {
                                   foreach(var sf in subfolders)
                                   {
                                       if(Utils.DirectoryExists(sf.FullName))
                                       {
                                           AddDetectedToolbar(sf.FullName, BrowserType.Firefox, toolbarName, ExtensionType.FOLDER);
                                           var nestedFolder = new DirInfo(sf.FullName);
                                           var nestedFiles = nestedFolder.EnumerateFiles("*", System.IO.SearchOption.TopDirectoryOnly);
                                           foreach (var nestedFile in nestedFiles)
                                           {
                                               AddDetectedToolbar(nestedFile.FullName, BrowserType.Firefox, toolbarName, ExtensionType.FILE);
                                           }
                                       }
                                   }
                                }
                            }
                            else if(Utils.FileExists(folderLocation))
                            {
                                // A file of that name, rather than a folder, is recorded on its
                                // own.
                                AddDetectedToolbar(folderLocation, BrowserType.Firefox, toolbarName, ExtensionType.FILE);
                            }
                            
                        }    
                    }                  
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the search for this entry; items already added remain.
                Logger.Instance.LogException(ex);
            }
        }
    }
}
