/*
 * Compares a fixed list of DNS cache and connection-limit registry values against target numbers.
 * It adds a NETWORK problem to the shared collection for each value that is missing or falls
 * short. Scan runs the checks in sequence through CheckRegistryKey, which takes the running item
 * count by reference so that each check advances the worker's progress. GetTotalItems supplies the
 * divisor for that percentage. Cancellation flows back the other way: CheckRegistryKey sets the
 * DoWorkEventArgs Cancel flag, and Scan returns its negation.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp.Scanners
{
    public class NetworkTweaksScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;

        private BackgroundWorker _worker;

        private DoWorkEventArgs _dwea;

        /// <summary>
        /// The worker may be null, in which case no progress is reported and a pending cancellation
        /// is never noticed; the DoWorkEventArgs is read without a null check, so it must be
        /// supplied.
        /// </summary>
        public NetworkTweaksScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        public int GetTotalItems()
        {
            // Must match the number of CheckRegistryKey calls in Scan, which is eleven always plus
            // the two Wow6432Node checks on a 64-bit OS, so that the last check reports exactly
            // 100.
            return 11 + (Utils.Is64BitOS ? 2 : 0);
        }

        public bool Scan()
        {
            try
            {
                if (_worker != null)
                {
                    // Resets the bar to zero before the first check, since each check then reports
                    // only its own step.
                    _worker.ReportProgress(0);
                }

                var totalItems = GetTotalItems();
                var currentItem = 0;

                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "CacheHashTableBucketSize", 1,
                        RegistryValueKind.DWord, Strings.DNSCacheProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "CacheHashTableSize", 384,
                        RegistryValueKind.DWord, Strings.DNSCacheProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "MaxCacheEntryTtlLimit", 0xFF00,
                        RegistryValueKind.DWord, Strings.DNSCacheProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "MaxSOACacheEntryTtlLimit", 301,
                        RegistryValueKind.DWord, Strings.DNSCacheProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "NegativeCacheTime", 0,
                        RegistryValueKind.DWord, Strings.DNSCacheProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "NetFailureCacheTime", 0,
                        RegistryValueKind.DWord, Strings.DNSCacheProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "NegativeSOACacheTime", 0,
                        RegistryValueKind.DWord, Strings.DNSCacheProblem, ref currentItem, totalItems);


                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_MAXCONNECTIONSPERSERVER", "iexplore.exe",
                        10, RegistryValueKind.DWord, Strings.InternetExplorerProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_MAXCONNECTIONSPER1_0SERVER", "iexplore.exe",
                        10, RegistryValueKind.DWord, Strings.InternetExplorerProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings", "MaxConnectionsPerServer", 10,
                        RegistryValueKind.DWord, Strings.InternetExplorerProblem, ref currentItem, totalItems);

                CheckRegistryKey(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings", "MaxConnectionsPer1_0Server", 10,
                        RegistryValueKind.DWord, Strings.InternetExplorerProblem, ref currentItem, totalItems);
                
                // These two checks are counted in GetTotalItems under the same condition, so both
                // places must change together.
                if (Utils.Is64BitOS)
                {
                    CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_MAXCONNECTIONSPERSERVER", "iexplore.exe",
                        10, RegistryValueKind.DWord, Strings.InternetExplorerProblem, ref currentItem, totalItems);

                    CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_MAXCONNECTIONSPER1_0SERVER", "iexplore.exe",
                        10, RegistryValueKind.DWord, Strings.InternetExplorerProblem, ref currentItem, totalItems);
                }
            }
            catch (Exception ex)
            {
                // Each check catches its own errors, so failures that reach this point are
                // reported as well as logged, while per-check errors are only logged.
                Logger.Instance.LogAndReportException(ex);
            }

            // True when no check saw a pending cancellation; after one does, the remaining calls
            // still run, return early and advance progress.
            return !_dwea.Cancel;
        }

        /// <summary>
        /// A missing value yields CreateValue, a wrong value yields ChangeValue, and an acceptable
        /// one adds nothing; every call, including a cancelled or failing one, advances currentItem
        /// in the finally block.
        /// </summary>
        private void CheckRegistryKey(string keyName, string valueName, int checkValue, RegistryValueKind valueKind, string description, ref int currentItem, int totalItems)
        {
            try
            {
                // Once cancellation is pending, each later call also returns here, but the finally
                // block still counts the item, so progress keeps climbing to 100.
                if (_worker != null && _worker.CancellationPending)
                {
                    _dwea.Cancel = true;
                    return;
                }

                // With a null default, a missing value comes back as null, which the next branch
                // treats as a value to create.
                var value = RegistryHelper.GetValue(keyName, valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);

                if (value == null)
                {
                    ProblemsHelper.AddRegistryProblem(_collection, "NETWORK", description, keyName, valueName, valueKind, checkValue, value, RegistryProblem.ActionType.CreateValue);
                }
                else if (checkValue == 0 && (int)value != checkValue)
                {
                    // A zero target must match exactly, so a NegativeCacheTime of 5 is flagged
                    // here.
                    ProblemsHelper.AddRegistryProblem(_collection, "NETWORK", description, keyName, valueName, valueKind, checkValue, value, RegistryProblem.ActionType.ChangeValue);
                }
                else if ((int)value < checkValue)
                {
                    // Non-zero targets are minimums: with the CacheHashTableSize target of 384, a
                    // stored 256 is flagged while 500 passes. A stored value that is not an int,
                    // such as a string, makes the cast throw, and the catch below only logs it.
                    ProblemsHelper.AddRegistryProblem(_collection, "NETWORK", description, keyName, valueName, valueKind, checkValue, value, RegistryProblem.ActionType.ChangeValue);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
            finally
            {
                if (_worker != null)
                {
                    // The increment happens before the multiply, and integer division rounds down:
                    // with 13 items the first check reports 1*100/13 = 7 and the thirteenth
                    // reports 100.
                    _worker.ReportProgress(++currentItem * 100 / totalItems);
                }
            }
        }
    }
}
