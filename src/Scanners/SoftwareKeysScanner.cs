/*
 * Looks one level below four software registry roots and records a DeleteKey problem for each
 * subkey holding neither subkeys nor values. The progress total is the sum of the roots' direct
 * subkey counts, and each subkey checked advances the shared currentItem by one. Cancellation is
 * checked only between roots, so once a root is started its subkeys are all examined.
 */
using System;
using System.Collections.ObjectModel;
using PCSpeedUp.Misc;
using System.ComponentModel;

namespace PCSpeedUp.Scanners
{
    public class SoftwareKeysScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;
        private BackgroundWorker _worker;
        private DoWorkEventArgs _dwea;
        private string[] softwareKeys =
            {
                @"HKEY_LOCAL_MACHINE\SOFTWARE",
                @"HKEY_CURRENT_USER\Software",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node",
                @"HKEY_CURRENT_USER\Software\Wow6432Node",
            };

        public SoftwareKeysScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        public int GetTotalItems()
        {
            // An error from any root ends the sum there, leaving later roots uncounted.
            int totalItems = 0;
            try
            {
                foreach(var i in softwareKeys)
                {
                    totalItems += RegistryHelper.GetSubKeyCount(i);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
            return totalItems;
        }

        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                if (_dwea.Cancel)
                {
                    return;
                }
                foreach (var i in softwareKeys)
                {
                    if (_worker.CancellationPending)
                    {
                        _dwea.Cancel = true;
                        break;
                    }
                    CheckRegistryKey(i, ref currentItem, totalItems);
                }                
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        private void CheckRegistryKey(string keyName, ref int currentItem, int totalItems)
        {
            try
            {
                // Only direct children are tested; a subkey whose own subkeys are all empty still
                // has a subkey count above 0 and is not reported.
                string[] subKeyNames = RegistryHelper.GetSubKeyNames(keyName);

                foreach (string subKeyName in subKeyNames)
                {
                    try
                    {
                        string fullKeyName = keyName + "\\" + subKeyName;
                        int subKeyCount = RegistryHelper.GetSubKeyCount(fullKeyName);
                        int valueCount = RegistryHelper.GetValueCount(fullKeyName);

                        if (subKeyCount == 0 && valueCount == 0)
                        {
                            // An empty value name and null values, since the problem targets the
                            // whole key.
                            ProblemsHelper.AddRegistryProblem(_collection, "SYSTEM", PCSpeedUp.Resources.Strings.NoRegKey, fullKeyName, "", RegistryValueKind.Unknown, null, null, RegistryProblem.ActionType.DeleteKey);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.LogException(ex);
                    }
                    finally
                    {
                        // Runs for each subkey even after an error, keeping currentItem in step
                        // with the total from GetTotalItems.
                        _worker.ReportProgress((++currentItem) * 100 / totalItems);
                    }
                }
            }
            catch (Exception ex)
            {
                // If the root's subkey names cannot be read, the root is skipped without advancing
                // progress.
                Logger.Instance.LogException(ex);
            }
        }        
    }
}
