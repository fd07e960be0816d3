/*
 * Checks each value under the registry Fonts key, treating its data as a font file name, and
 * records a DeleteValue problem when the file it names is missing. Progress counts one item per
 * value through a currentItem shared by reference with the other scanners, and cancellation is
 * checked before the scan and before each value.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using PCSpeedUp.Misc;
using System.ComponentModel;

namespace PCSpeedUp.Scanners
{
    public class FontsScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;
        private BackgroundWorker _worker;
        private DoWorkEventArgs _dwea;
        private string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";

        public FontsScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        /// <summary>
        /// One progress item per value, matching the values Scan visits.
        /// </summary>
        public int GetTotalItems()
        {
            return RegistryHelper.GetValueCount(keyName);
        }

        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                // Set by a scanner that saw a cancel request, so a later scan sharing these
                // arguments stops at once.
                if (_dwea.Cancel)
                {
                    return;
                }

                string fontsDir = PCSpeedUp.Misc.Environment.GetFolderPath(PCSpeedUp.Misc.Environment.SpecialFolder.Fonts);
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

                        object outValue = null;
                        RegistryValueKind outValueKind = RegistryValueKind.Unknown;
                        if (RegistryHelper.GetValueAndKind(keyName, valueName, RegistryValueOptions.DoNotExpandEnvironmentNames, out outValue, out outValueKind))
                        {
                            // Data that is not a string makes this cast throw; the catch below
                            // logs it and the value still counts for progress.
                            if (!string.IsNullOrEmpty((string)outValue))
                            {
                                // A bare name such as arial.ttf is joined to the fonts folder,
                                // while an absolute path such as D:\Fonts\a.ttf is returned
                                // unchanged by Path.Combine.
                                string fontfile = Path.Combine(fontsDir, (string)outValue);
                                if (!Utils.FileExists(fontfile))
                                {
                                    ProblemsHelper.AddRegistryProblem(_collection, "SYSTEM", PCSpeedUp.Resources.Strings.InvalidFile, keyName, valueName, outValueKind, null, outValue, RegistryProblem.ActionType.DeleteValue);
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
                        // Integer percent of totalItems after this item: the 3rd of 150 gives 300
                        // / 150 = 2.
                        _worker.ReportProgress((++currentItem) * 100 / totalItems);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }
    }
}
