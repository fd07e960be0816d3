/*
 * Finds laptops whose active power plan is the power saver scheme, and switches between that
 * scheme and the balanced one by running powercfg. Scan runs powercfg /getactivescheme and
 * searches its output. On a match it adds a POWER registry problem with the balanced GUID as the
 * new value and the power saver GUID as the old value. Fix later applies problem.Value and Restore
 * reapplies problem.OldValue, both through /setactive. All three follow the same order: choose the
 * powercfg path, set the arguments, set the window and output options, start the process, poll for
 * up to ten seconds, and stop it if it is still running.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp.Scanners
{
    public class BatterySaver : ScannerBase
    {
        private readonly ObservableCollection<RegistryProblem> _collection;

        private readonly BackgroundWorker _worker;
        private readonly DoWorkEventArgs _dwea;
        /// <summary>
        /// Scheme GUIDs are kept lowercase so they can match the lowercased powercfg output in
        /// Scan; they are written uppercase into the problem record.
        /// </summary>
        private readonly string balanced = "381b4222-f694-41f0-9685-ff5bb260df2e";
        private readonly string powerSaver = "a1841308-3541-4fab-bc81-f71556f20b4a";

        /// <summary>
        /// Stored in the problem as the key it concerns, but Fix and Restore change the scheme
        /// through powercfg rather than by writing this key.
        /// </summary>
        private readonly string powerSchemes = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Power\User\Default\PowerSchemes";

        public BatterySaver(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                try
                {
                    // An earlier step may already have cancelled the run; returning here still
                    // reports progress from the finally block.
                    if (_dwea.Cancel)
                    {
                        return;
                    }

                    // Only laptops not running Windows XP are checked; on other machines nothing
                    // is added, but progress still advances.
                    if (Utils.CheckIfIsLaptop() && App.winVersion != WindowsVersion.WindowsXp)
                    {
                        var processBattery = new Misc.Process();
                        SetFileNameProcess(processBattery);
                        processBattery.StartInfo.Arguments = " /getactivescheme";
                        SetSettingsProcess(processBattery);
                        processBattery.Start(1000);
                        // Polls at most ten times, a second apart, so powercfg gets roughly ten
                        // seconds before it is stopped; cancellation is checked on each pass and
                        // returns without adding anything.
                        for (int i = 0; i < 10; i++)
                        {
                            if (processBattery.HasExited)
                            {
                                break;
                            }
                            if (_worker.CancellationPending)
                            {
                                _dwea.Cancel = true;
                                processBattery.Stop();
                                return;
                            }
                            System.Threading.Thread.Sleep(1000);
                        }

                        if (!processBattery.HasExited)
                        {
                            processBattery.Stop();
                        }

                        // Output is lowercased before the search so the GUID matches whatever its
                        // case. Only an active power saver scheme raises a problem, with the
                        // balanced scheme as the value to apply and the power saver scheme as the
                        // value to restore.
                        if (!string.IsNullOrEmpty(processBattery.StandardOutput) && processBattery.StandardOutput.ToLower().Contains(powerSaver))
                        {
                            ProblemsHelper.AddRegistryProblem(_collection, "POWER", MessagesLangs.BatteryDescription, powerSchemes, "ActivePowerScheme", RegistryValueKind.String,
                            balanced.ToUpper(), powerSaver.ToUpper(), RegistryProblem.ActionType.Unknown);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogAndReportException(ex);
                }
            }
            finally
            {
                // Runs on every exit path, including cancellation and logged exceptions. For
                // example, currentItem 2 with totalItems 5 becomes 3 and reports 60; totalItems
                // must not be zero, since the division is integer.
                _worker.ReportProgress((++currentItem)*100/totalItems);
            }
        }

        /// <summary>
        /// Makes problem.Value the active scheme by running powercfg /setactive, with the same
        /// wait-and-stop loop as Scan; Status changes only on cancellation.
        /// </summary>
        public static void Fix(RegistryProblem problem, BackgroundWorker bworker, DoWorkEventArgs dweArgs)
        {
            
            try
            {
                try
                {
                    var processBattery = new Misc.Process();
                    SetFileNameProcess(processBattery);
                    SetArgumentsProcess(processBattery, problem.Value);
                    SetSettingsProcess(processBattery);
                    processBattery.Start(1000);
                    for (int i = 0; i < 10; i++)
                    {
                        if (processBattery.HasExited)
                        {
                            break;
                        }
                        if (bworker.CancellationPending)
                        {
                            dweArgs.Cancel = true;
                            processBattery.Stop();
                            // Only cancellation marks the problem; a normal finish or a logged
                            // exception leaves Status as it was.
                            problem.Status = StringLangs.Cancelled;
                            return;
                        }   
                        System.Threading.Thread.Sleep(1000);
                    }

                    if (!processBattery.HasExited)
                    {
                        processBattery.Stop();
                    }

                }
                catch (Exception exception)
                {
                    Logger.Instance.LogAndReportException(exception);
                }

            }
            finally
            {
                // Set on every exit, including cancellation and logged exceptions.
                problem.Category = "POWER";
            }
        }
        
        /// <summary>
        /// Undoes Fix by reactivating problem.OldValue, then deletes the stored problem from the
        /// database, passing "RESTORE" and restorationPoint.
        /// </summary>
        public static void Restore(RegistryProblem problem, BackgroundWorker bworker, DoWorkEventArgs dweArgs, string restorationPoint)
        {
            try
            {
                var processBattery = new Misc.Process();
                SetFileNameProcess(processBattery);
                SetArgumentsProcess(processBattery, problem.OldValue);
                SetSettingsProcess(processBattery);
                processBattery.Start(1000);
                for (int i = 0; i < 10; i++)
                {
                    if (processBattery.HasExited)
                    {
                        break;
                    }
                    if (bworker.CancellationPending)
                    {
                        dweArgs.Cancel = true;
                        processBattery.Stop();
                        // Returning here skips the database deletion, so a cancelled restore keeps
                        // its stored record.
                        return;
                    }
                    System.Threading.Thread.Sleep(1000);
                }

                if (!processBattery.HasExited)
                {
                    processBattery.Stop();
                }

                DB.DeleteRegistryProblem("RESTORE", problem, restorationPoint);
            }
            catch (Exception exception)
            {
                Logger.Instance.LogAndReportException(exception);
                // A failure also skips the deletion and marks the problem Failed.
                problem.Status = StringLangs.Failed;
            }
        }

        private static void SetSettingsProcess(Misc.Process processBattery)
        {
            processBattery.StartInfo.CreateNoWindow = true;
            processBattery.StartInfo.UseShellExecute = false;
            // Scan reads the redirected output through StandardOutput; redirection requires
            // UseShellExecute off, and CreateNoWindow keeps the console hidden.
            processBattery.StartInfo.RedirectStandardOutput = true;
        }
        
        private static void SetArgumentsProcess(Misc.Process processBattery, object value)
        {
            try
            {
                // Nothing is set on Windows XP, or when the value does not parse as a GUID; in
                // those cases this method leaves Arguments untouched.
                if(App.winVersion != WindowsVersion.WindowsXp)
                {
                    Guid scheme;
                    if (Guid.TryParse(Convert.ToString(value), out scheme))
                    {
                        processBattery.StartInfo.Arguments = string.Format(" /setactive {0}", scheme);
                    }
                }
                
            }
            catch(Exception e)
            {
                Logger.Instance.LogAndReportException(e);
            }
        }
        
        private static void SetFileNameProcess(Misc.Process processBattery)
        {
            try
            {
                // sysnative is tried first because on 64-bit Windows it lets a 32-bit process
                // reach the native System32 copy instead of the redirected one.
                var processLocation = Misc.Environment.ExpandEnvironmentVariables(@"%windir%\sysnative\powercfg.exe");
                if(Utils.FileExists(processLocation))
                {
                    processBattery.StartInfo.FileName = processLocation;
                }
                else
                {
                    processLocation = Misc.Environment.ExpandEnvironmentVariables(@"%windir%\system32\powercfg.exe");
                    if (Utils.FileExists(processLocation))
                    {
                        processBattery.StartInfo.FileName = processLocation;
                    }
                    else
                    {
                        // As a last resort, the bare file name is left for the process launcher to
                        // find.
                        processBattery.StartInfo.FileName = "powercfg.exe";    
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception here leaves FileName unset, and the caller still goes on to start
                // the process.
                Logger.Instance.LogAndReportException(e);
            }
        }
        
    }
}
