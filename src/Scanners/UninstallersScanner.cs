/*
 * Looks through the program entries under both the native and the Wow6432Node Uninstall keys. It
 * queues a key deletion for each entry whose UninstallString no longer names an existing program.
 * Like the other scanners, it shares a running item count and total with its caller and advances
 * one step per subkey. It stops when the worker's cancellation is pending or when an earlier
 * scanner has set the Cancel flag.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp.Scanners
{
    public class UninstallersScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;

        private BackgroundWorker _worker;

        private DoWorkEventArgs _dwea;

        /// <summary>
        /// GetTotalItems and Scan walk this same array, so the progress total covers every subkey
        /// of both keys.
        /// </summary>
        private string[] uninstallKeys =
            {
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

        public UninstallersScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        public int GetTotalItems()
        {
            var total = 0;
            foreach (var keyName in uninstallKeys)
            {
                total += RegistryHelper.GetSubKeyCount(keyName);
            }
            return total;
        }

        /// <summary>
        /// Needs a non-null worker; currentItem continues from earlier scanners, and totalItems is
        /// the total for the whole run.
        /// </summary>
        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                if (_dwea.Cancel)
                {
                    return;
                }

                foreach (var keyName in uninstallKeys)
                {
                    foreach (var subKeyName in RegistryHelper.GetSubKeyNames(keyName))
                    {
                        try
                        {
                            if (_worker.CancellationPending)
                            {
                                _dwea.Cancel = true;
                                // The return leaves both loops at once, and the finally block
                                // still counts this subkey.
                                return;
                            }

                            // An entry whose uninstaller names a program that is gone can no
                            // longer uninstall anything: its key is deleted.
                            string fullKeyName = keyName + @"\" + subKeyName;
                            object uninstallString = RegistryHelper.GetValue(fullKeyName, "UninstallString", null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                            // A missing or non-string UninstallString skips the entry, so only
                            // entries whose command fails the file check are flagged; the check
                            // receives the whole command line, arguments included.
                            if (!string.IsNullOrEmpty(uninstallString as string) && !Utils.FileWithArgumentsExists((string)uninstallString))
                            {
                                // The whole subkey is the target, so the value name, kind and data
                                // are left empty.
                                ProblemsHelper.AddRegistryProblem(_collection, "SYSTEM", Strings.InvalidFile, fullKeyName, "", RegistryValueKind.Unknown, null, null, RegistryProblem.ActionType.DeleteKey);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.LogException(ex);
                        }
                        finally
                        {
                            _worker.ReportProgress((++currentItem) * 100 / totalItems);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error while listing subkeys lands here and ends the scan for both keys.
                Logger.Instance.LogAndReportException(ex);
            }
        }
    }
}
