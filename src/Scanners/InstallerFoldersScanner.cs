/*
 * Checks each value name under the registry Installer Folders key, where the name itself is a
 * folder path, and records a DeleteValue problem with the value's kind and data for each path that
 * is not an existing directory. Progress advances by one per value name through the shared
 * currentItem, and cancellation is checked before the scan and before each name.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using PCSpeedUp.Misc;
using System.ComponentModel;

namespace PCSpeedUp.Scanners
{
    public class InstallerFoldersScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;
        private BackgroundWorker _worker;
        private DoWorkEventArgs _dwea;
        private string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders";

        public InstallerFoldersScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        public int GetTotalItems()
        {
            // One progress item per value name.
            return RegistryHelper.GetValueCount(keyName);
        }

        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                if (_dwea.Cancel)
                {
                    return;
                }
                
                string[] valueNames = RegistryHelper.GetValueNames(keyName);

                foreach (string valueName in valueNames)
                {
                    try
                    {
                        if (_worker.CancellationPending)
                        {
                            _dwea.Cancel = true;
                            break;
                        }

                        // The value's data plays no part in the test; it is read only to store in
                        // the problem, and nothing is recorded when GetValueAndKind returns false.
                        if (!string.IsNullOrEmpty(valueName) && !Utils.DirectoryExists(valueName))
                        {
                            object outValue = null;
                            RegistryValueKind outValueKind = RegistryValueKind.Unknown;
                            if (RegistryHelper.GetValueAndKind(keyName, valueName, RegistryValueOptions.DoNotExpandEnvironmentNames, out outValue, out outValueKind))
                            {
                                ProblemsHelper.AddRegistryProblem(_collection, "SYSTEM", PCSpeedUp.Resources.Strings.InvalidFile, keyName, valueName, outValueKind, null, outValue, RegistryProblem.ActionType.DeleteValue);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.LogException(ex);
                    }
                    finally
                    {
                        // Runs even after an error or a match, so each name counts once toward
                        // totalItems.
                        _worker.ReportProgress((++currentItem) * 100 / totalItems);
                    }
                }
            }
            catch (IOException ex)
            {
                // An IOException is only logged, while any other error is also reported.
                Logger.Instance.LogException(ex);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }
    }
}
