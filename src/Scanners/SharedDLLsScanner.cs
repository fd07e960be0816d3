/*
 * Flags entries of the SharedDLLs registry key whose value names do not point at an existing file,
 * and adds a SYSTEM problem that deletes each such value. It is one step in a larger scan. The
 * caller adds GetTotalItems to other scanners' counts and passes the running item number by
 * reference, so progress is a percentage of the whole run. A cancellation already recorded in the
 * shared DoWorkEventArgs makes Scan return at once.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp.Scanners
{
    public class SharedDLLsScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;

        private BackgroundWorker _worker;

        private DoWorkEventArgs _dwea;

        /// <summary>
        /// Each value name under this key is treated as a file path, and GetTotalItems counts the
        /// values so that one progress step matches one value.
        /// </summary>
        private string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\SharedDLLs";

        public SharedDLLsScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        public int GetTotalItems()
        {
            return RegistryHelper.GetValueCount(keyName);
        }

        /// <summary>
        /// Needs a non-null worker, because progress and cancellation are used without a null
        /// check.
        /// </summary>
        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                // An earlier scanner in the same run may already have cancelled; returning here
                // reports no progress for this key.
                if (_dwea.Cancel)
                {
                    return;
                }

                var valueNames = RegistryHelper.GetValueNames(keyName);

                foreach (var valueName in valueNames)
                {
                    try
                    {
                        if (_worker.CancellationPending)
                        {
                            _dwea.Cancel = true;
                            // The break ends the scan, but the finally block below still counts
                            // this item.
                            break;
                        }

                        // An empty name, which is the key's default value, is skipped but still
                        // counted.
                        if (!string.IsNullOrEmpty(valueName))
                        {
                            if (!Utils.FileExists(valueName))
                            {
                                object value;
                                RegistryValueKind valueKind;
                                // If the value cannot be read back, nothing is added; otherwise
                                // its current data and kind are stored with the problem.
                                if (RegistryHelper.GetValueAndKind(keyName, valueName, RegistryValueOptions.DoNotExpandEnvironmentNames, out value, out valueKind))
                                {
                                    ProblemsHelper.AddRegistryProblem(_collection, "SYSTEM", Strings.InvalidFile, keyName, valueName, valueKind, null, value, RegistryProblem.ActionType.DeleteValue);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.LogException(ex);
                    }
                    finally
                    {
                        _worker.ReportProgress(++currentItem * 100 / totalItems);
                    }
                }
            }
            catch (IOException ex)
            {
                // sometimes a error can happen when scanning shared dlls regsitry
                // error is like: "Could not load file or assembly 'mscorwks.dll' or one of its dependencies. The system cannot find the file specified."
                // we cannot do anyting about it, so just catch this exception

                Logger.Instance.LogException(ex);
            }
            catch (Exception ex)
            {
                // Other failures outside the per-value handler are reported as well as logged,
                // unlike the IOException above.
                Logger.Instance.LogAndReportException(ex);
            }
        }
    }
}
