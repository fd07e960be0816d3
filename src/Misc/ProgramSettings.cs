/*
 * Static helpers for application setup and settings: they read and write values through
 * DB.GetSettingValue and DB.SetSettingValue, edit the per-user Run registry key, create the data
 * folders and derive an activation code. CheckApplicationFolders fills App.ScanResultsDir and
 * App.RestorePointsDir, so it must run before code that uses those paths. GetActivationCode and
 * IsRegistered depend on App.UniqueID already being set. Most methods catch every exception, log
 * or report it, and fall back to a default result instead of throwing.
 */
using System;

using System.IO;
using System.Text;
using System.Security.Cryptography;

using System.Windows.Controls;

using PCSpeedUp.Database;

namespace PCSpeedUp.Misc
{
    class ProgramSettings
    {
        /// <summary>
        /// Searches folderPath and all its subfolders for files named user.config; any failure is
        /// reported together with both arguments.
        /// </summary>
        static void UpdateSettingsFromUserConfig(string folderPath, string nodePath)
        {
            try
            {
                Logger.Instance.LogMessage("Checking '" + folderPath + "' for previous 'user.config' data.", Logger.MessageType.Info);
                DirInfo di = new DirInfo(folderPath);
                var files = di.EnumerateFiles("user.config", SearchOption.AllDirectories);

                foreach (FileInformation fi in files)
                {
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Error UpdateSettingsFromUserConfig folderPath=[{0}] and nodePath=[{1}]",
                    folderPath, nodePath);
                Logger.Instance.LogAndReportException(message, ex);
            }
        }
        
        /// <summary>
        /// Moves oldPath to newPath\folderName, creating newPath first if it is missing; e.g.
        /// oldPath C:\A, newPath D:\Backup and folderName A give D:\Backup\A. A false result from
        /// the move is only logged as an error. IOExceptions are logged without being reported, and
        /// other exceptions are reported with all three arguments.
        /// </summary>
        public static void BackupOldFolder(string oldPath, string newPath, string folderName)
        {
            try
            {
                if (Utils.DirectoryExists(newPath) == false)
                {
                    COMHelper.SysUtils.CreateDirectory(newPath);
                }

                string fullNewPath = Path.Combine(newPath, folderName);

                if (COMHelper.SysUtils.DirectoryOrFileMove(oldPath, fullNewPath))
                {
                    Logger.Instance.LogMessage("Moved '" + oldPath + "' folder to '" + fullNewPath + "'.", Logger.MessageType.Info);
                }
                else
                {
                    string message = string.Format("DirectoryOrFileMove(oldPath=[{0}], fullNewPath=[{1}]) returned FALSE.", oldPath, fullNewPath);
                    Logger.Instance.LogMessage(message, Logger.MessageType.Error);
                }
            }
            catch (IOException ex)
            {
                Logger.Instance.LogException(ex);
            }
            catch (Exception ex)
            {
                string message = string.Format("Error BackupOldFolder oldPath=[{0}], newPath=[{1}] and folderName=[{2}]",
                    oldPath, newPath, folderName);
                Logger.Instance.LogAndReportException(message, ex);
            }
        }

        /// <summary>
        /// Stores App.Version under the Version setting when it differs from the stored value. The
        /// result is true whenever the read and write succeed, whether or not the version changed,
        /// and false only when an exception was caught.
        /// </summary>
        public static bool CheckApplicationUpdated()
        {
            try
            {
                var version = DB.GetSettingValue("Version");
                if (version != App.Version)
                {
                    DB.SetSettingValue("Version", App.Version);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
            
            return false;
        }

        /// <summary>
        /// The startup entry counts as present whenever a value named PCSpeedUp exists under the
        /// per-user Run key; its data is not checked.
        /// </summary>
        public static bool IsLaunchingAtStart()
        {
            try
            {
                object value = RegistryHelper.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run", "PCSpeedUp", null);
                return value != null;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Adding writes the path of PCSpeedUp.lnk inside the install folder, which is read from
        /// ApplicationPath under App.PCSURegistryKey, as the Run value. When that path is missing
        /// or empty nothing is written and nothing is logged. Removing deletes the value.
        /// </summary>
        public static void AddRemoveStartupKey(bool addKey)
        {
            try
            {
                if (addKey == true)
                {
                    string instPath = (string)RegistryHelper.GetValue(App.PCSURegistryKey, "ApplicationPath", null);
                    if (string.IsNullOrEmpty(instPath) == false)
                    {
                        instPath = Path.Combine(instPath, "PCSpeedUp.lnk");

                        RegistryHelper.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run",
                        "PCSpeedUp", instPath, RegistryValueKind.String);
                    }
                }
                else
                {
                    RegistryHelper.DeleteValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run", "PCSpeedUp");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
        }

        public static bool IsMeasuringBoottime()
        {
            // bool.ToString gives "True", so the comparison is case-sensitive: only that exact
            // stored text counts as on, and "true" or any other text gives false.
            return DB.GetSettingValue("MeasureBoottime") == true.ToString();
        }

        /// <summary>
        /// Returns the UniqueID app setting when present and non-empty, otherwise a fresh GUID in
        /// its 36-character hyphenated form. A generated value is not saved here, so each call made
        /// while the setting is absent yields a different ID. Failure returns an empty string.
        /// </summary>
        public static string GetOrGenerateNewUniqueID()
        {
            try
            {
                string uniqueID = "";

                if (ConfigurationManager.AppSettings.ContainsKey("UniqueID"))
                {
                    uniqueID = ConfigurationManager.AppSettings["UniqueID"];
                }

                if (string.IsNullOrEmpty(uniqueID))
                {
                    Guid newGuid = Guid.NewGuid();
                    uniqueID = newGuid.ToString();
                }

                Logger.Instance.LogMessage("New unique ID was generated (" + uniqueID + ").", Logger.MessageType.Info);
                return uniqueID;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }

            Logger.Instance.LogMessage("Couldn't get or generate new unique ID.", Logger.MessageType.Warning);
            return "";
        }

        public static bool CheckApplicationFolders()
        {
            try
            {
                bool done = true;
                string folders = "";

                // Both paths are stored on App before the existence check, so they are set even
                // when the folders already exist.
                App.ScanResultsDir = Path.Combine(App.PCSpeedUpPath, "ScanResults");
                if (Utils.DirectoryExists(App.ScanResultsDir) == false)
                {
                    done = done && (bool)COMHelper.SysUtils.CreateDirectory(App.ScanResultsDir);
                    folders += "ScanResults";
                }

                App.RestorePointsDir = Path.Combine(App.PCSpeedUpPath, "RestorePoints");
                if (Utils.DirectoryExists(App.RestorePointsDir) == false)
                {
                    // The create call comes before && so it runs even when the first folder
                    // failed. At the ScanResults step done is still true, so that short-circuit
                    // form always attempts the create too.
                    done = (bool)COMHelper.SysUtils.CreateDirectory(App.RestorePointsDir) && done;
                    folders += " RestorePoints";
                }

                // folders keeps a leading space when only RestorePoints was created, e.g. "
                // RestorePoints".
                if (folders != "")
                {
                    Logger.Instance.LogMessage("Application folders created: " + folders, Logger.MessageType.Info);
                }

                return done;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }

            return false;
        }

        public static String GetActivationCode()
        {
            try
            {
                // Hashes the UTF-8 bytes of "Activated" followed by App.UniqueID; the 32-byte
                // SHA-256 result always Base64-encodes to a 44-character string.
                return GetActivationCodeHash(Encoding.UTF8.GetBytes("Activated" + App.UniqueID));
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
            return null;
        }

        public static string GetActivationCodeHash(byte[] buffer)
        {
            try
            {
                // A null buffer falls through and returns null without logging.
                if (buffer != null)
                {
                    HashAlgorithm ha = new SHA256Managed();
                    byte[] hash = ha.ComputeHash(buffer);
                    return Convert.ToBase64String(hash);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }

            return null;
        }

        public static bool IsRegistered()
        {
            string activationCode = DB.GetSettingValue("ActivationCode");
            // An empty or missing stored code means unregistered; otherwise it must equal the code
            // recomputed from the current App.UniqueID, so a changed ID makes the check fail. A
            // null from GetActivationCode never matches a non-empty stored code.
            if(string.IsNullOrEmpty(activationCode))
                return false;

            return activationCode == GetActivationCode();
        }
    }
}
