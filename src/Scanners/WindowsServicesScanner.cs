/*
 * Checks the Start value of ten Windows services and, for each one that exists and differs from 3,
 * records a ChangeValue problem carrying 3 and the current value. CheckCategory later turns such a
 * stored problem into a ServiceProblem, taking the service name from the key path and looking it
 * up in two static tables to pick its wizard question and safety level. Scan advances the shared
 * currentItem once per service, so GetTotalItems must stay equal to the number of checks in Scan.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;
using RM = PCSpeedUp.Resources.Strings;
using System.ComponentModel;

namespace PCSpeedUp.Scanners
{
    public class WindowsServicesScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;
        private BackgroundWorker _worker;
        private DoWorkEventArgs _dwea;

        /// <summary>
        /// The wizard question that decides each service that Scan checks, by service (key) name.
        /// A service not listed here asks no question (ServiceCategory.NONE).
        /// </summary>
        private static readonly Dictionary<string, ServiceCategory> serviceCategories = new Dictionary<string, ServiceCategory>(StringComparer.OrdinalIgnoreCase)
        {
            { "RemoteRegistry", ServiceCategory.RemoteDesktop },
            { "LmHosts", ServiceCategory.LocalArea },
            { "seclogon", ServiceCategory.UserAccount }, { "FastUserSwitchingCompatibility", ServiceCategory.UserAccount },
            { "WSearch", ServiceCategory.Indexes },
            { "iphlpsvc", ServiceCategory.LocalArea }, { "WebClient", ServiceCategory.LocalArea }
        };

        /// <summary>
        /// Services that programs start on demand: when the user skips or does not know, they are
        /// set to manual start (3) rather than left alone.
        /// </summary>
        private static readonly HashSet<string> checkRiskServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "WSearch", "iphlpsvc", "WebClient"
        };

        public WindowsServicesScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        public int GetTotalItems()
        {
            // Equals the ten CheckRegistryKey calls in Scan; adding or removing a check without
            // changing this puts progress past or short of 100.
            return 10;
        }

        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                // Each call is independent: an error or a missing value for one service skips only
                // that service.
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\RemoteRegistry", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\ERSvc", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\helpsvc", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\LmHosts", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\seclogon", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\FastUserSwitchingCompatibility", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                // Registry key paths are not case-sensitive, so services and Services name the
                // same key.
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\iphlpsvc", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\TabletInputService", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\WebClient", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
                CheckRegistryKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\WSearch", "Start", 3, RegistryValueKind.DWord, StringLangs.Windows_Tweaks, ref currentItem, totalItems);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Makes a stored service problem into a ServiceProblem not yet answered, with the
        /// question category and safety level of its service (the last part of KeyName).
        /// </summary>
        public static ServiceProblem CheckCategory(RegistryProblem problem)
        {
            // Takes the text after the last backslash, so ...\Services\WSearch gives WSearch; a
            // KeyName with no backslash is used whole, as LastIndexOf gives -1.
            string serviceName = problem.KeyName.Substring(problem.KeyName.LastIndexOf(@"\") + 1);
            ServiceCategory category;

            // Table lookups ignore case: WSearch gets CheckRisk and Indexes, while ERSvc, in
            // neither table, gets Safe and NONE.
            return new ServiceProblem
            {
                Description = problem.Description,
                KeyName = problem.KeyName,
                ValueName = problem.ValueName,
                ValueKind = problem.ValueKind,
                Action = problem.Action,
                Value = problem.Value,
                OldValue = problem.OldValue,
                Category = problem.Category,
                IsNeeded = null,
                SafetyLevel = checkRiskServices.Contains(serviceName) ? LevelSafety.CheckRisk : LevelSafety.Safe,
                QuestionCategory = serviceCategories.TryGetValue(serviceName, out category) ? category : ServiceCategory.NONE
            };
        }

        private void CheckRegistryKey(string keyName, string valueName, int checkValue, RegistryValueKind valueKind, string description, ref int currentItem, int totalItems)
        {
            try
            {
                // Once cancelled, each remaining call returns here, but the finally block still
                // reports its item, so progress still reaches 10 of 10.
                if (_worker.CancellationPending)
                {
                    _dwea.Cancel = true;
                    return;
                }

                // A missing value yields the null default, so an absent service is skipped rather
                // than reported.
                object objValue = RegistryHelper.GetValue(keyName, valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // Unboxing to int throws for data that is not a boxed int, such as a string; the
                // catch logs it and no problem is added.
                if (objValue != null && (int)objValue != checkValue)
                {
                    // Passes the wanted 3 followed by the value read; a Start of 2 gives a problem
                    // carrying 3 and 2.
                    ProblemsHelper.AddRegistryProblem(_collection, "SYSTEM", description, keyName, valueName, valueKind, checkValue, objValue, RegistryProblem.ActionType.ChangeValue);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
            }
            finally
            {
                // Percent after this service: the 4th of 10 gives 40.
                _worker.ReportProgress((++currentItem) * 100 / totalItems);
            }
        }
    }
}
