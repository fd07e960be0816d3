/*
 * Scans the per-user application sound scheme keys for entries whose file no longer exists and
 * adds each one as a registry problem to the shared collection. GetTotalItems gives the count that
 * Scan uses as its progress denominator, and the progress counter is passed by ref so the caller
 * sees it advanced. Scan walks the top-level subkeys and hands each to CheckRegistryKey, which
 * recurses until it reaches .current or .modified keys.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp.Scanners
{
    public class AppEventsScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;
        BackgroundWorker _worker;
        DoWorkEventArgs _dwea;

        private string keyName = @"HKEY_CURRENT_USER\AppEvents\Schemes\Apps";

        public AppEventsScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        /// <summary>
        /// Counts only the direct subkeys, which means one progress step per application however
        /// deep its scheme tree goes.
        /// </summary>
        public int GetTotalItems()
        {
            return RegistryHelper.GetSubKeyCount(keyName);
        }

        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                // A cancel already recorded on the shared DoWorkEventArgs skips this scan
                // entirely.
                if (_dwea.Cancel)
                    return;

                var subKeyNames = RegistryHelper.GetSubKeyNames(keyName);

                foreach (string key in subKeyNames)
                {
                    try
                    {
                        if (_worker.CancellationPending)
                        {
                            _dwea.Cancel = true;
                            break;
                        }

                        string fullKeyName = keyName + @"\" + key;
                        CheckRegistryKey(fullKeyName, key);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.LogException(ex);
                    }
                    finally
                    {
                        // Runs in finally, so the step is counted even when the key throws or the
                        // loop breaks for cancellation; e.g. the 3rd of 12 items reports 3 * 100 /
                        // 12 = 25.
                        _worker.ReportProgress((++currentItem) * 100 / totalItems);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Here keyName is the leaf-name parameter and hides the field. Leaves are matched
        /// case-insensitively, and their default value is read without expanding environment
        /// variables. A non-empty path with no file behind it is flagged for value deletion. A
        /// non-string value makes the cast throw, which is logged and skips that key. Cancellation
        /// is not checked during the recursion.
        /// </summary>
        private void CheckRegistryKey(string fullKeyName, string keyName)
        {
            try
            {
                keyName = keyName.ToLower();
                if (keyName == ".current" || keyName == ".modified")
                {
                    object valueData = null;
                    RegistryValueKind valueType = RegistryValueKind.Unknown;
                    if (RegistryHelper.GetValueAndKind(fullKeyName, "", RegistryValueOptions.DoNotExpandEnvironmentNames, out valueData, out valueType))
                    {
                        if (!string.IsNullOrEmpty((string)valueData) && Utils.FileExists((string)valueData) == false)
                        {
                            ProblemsHelper.AddRegistryProblem(_collection, "SYSTEM", Strings.InvalidFile,
                                fullKeyName, "", valueType, null, valueData, RegistryProblem.ActionType.DeleteValue);
                        }
                    }
                }
                else
                {
                    var subKeyNames = RegistryHelper.GetSubKeyNames(fullKeyName);

                    foreach (string key in subKeyNames)
                    {
                        try
                        {
                            string fullName = fullKeyName + @"\" + key;
                            CheckRegistryKey(fullName, key);
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.LogException(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
        }
    }
}
