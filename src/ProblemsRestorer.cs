/*
 * Undoes registry fixes recorded for one restoration point and reports progress per item on a
 * BackgroundWorker. Each record is reversed by applying the opposite helper call to its action. On
 * success the record is removed from the "RESTORE" entries for that point, while a failed restore
 * keeps its record and is marked Failed. Power-plan records are handed to the BatterySaver
 * scanner, which does its own bookkeeping.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PCSpeedUp
{
    public class ProblemsRestorer
    {
        private BackgroundWorker _worker; 
        private DoWorkEventArgs _dwea;
        /// <summary>
        /// Selects which set of restore records is deleted on success; it is also passed to the
        /// power-plan restore.
        /// </summary>
        private string _restorationPoint;

        public ProblemsRestorer(BackgroundWorker worker, DoWorkEventArgs dwea, string restorationPoint)
        {
            _worker = worker;
            _dwea = dwea;
            _restorationPoint = restorationPoint;
        }

        public void RestoreProblems(ObservableCollection<RegistryProblem> collection)
        {
            try
            {
                int count = collection.Count;
                int curFix = 0;

                foreach (RegistryProblem problem in collection)
                {
                    try
                    {
                        RestoreRegistryProblem(problem);
                    }
                    catch (Exception ex)
                    {
                        PCSpeedUp.Misc.Logger.Instance.LogException(ex);
                    }
                    finally
                    {
                        // Integer percent per item: 4 items give 25, 50, 75, 100.
                        _worker.ReportProgress(++curFix * 100 / count);
                    }
                }
            }
            catch (Exception ex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Restore Registry problem
        /// </summary>
        /// <param name="problem"></param>
        private void RestoreRegistryProblem(RegistryProblem problem)
        {
            try
            {
                switch (problem.Action)
                {
                    // Each case performs the inverse of the fix action: a value the fix created is
                    // deleted, and a deleted value is recreated from OldValue.
                    case RegistryProblem.ActionType.CreateValue:
                        Misc.RegistryHelper.DeleteValue(problem);
                        break;
                    case RegistryProblem.ActionType.ChangeValue:
                        // Swapping lets ChangeValue write the old data while OldValue now holds
                        // the data being replaced; for example, Value 1 and OldValue 0 become
                        // Value 0 and OldValue 1.
                        object o = problem.Value;
                        problem.Value = problem.OldValue;
                        problem.OldValue = o;
                        Misc.RegistryHelper.ChangeValue(problem);
                        break;
                    case RegistryProblem.ActionType.DeleteValue:
                        problem.Value = problem.OldValue;
                        Misc.RegistryHelper.CreateValue(problem);
                        break;
                    case RegistryProblem.ActionType.DeleteKey:
                        // Recreates the key with the default value it had before the fix.
                        problem.Value = problem.OldValue;
                        Misc.RegistryHelper.CreateKey(problem);
                        break;
                    case RegistryProblem.ActionType.Unknown:
                        // The power plan goes back through powercfg, which also drops the record
                        // or marks the problem Failed.
                        Scanners.BatterySaver.Restore(problem, _worker, _dwea, _restorationPoint);
                        // Returns so that the Fixed status and the record deletion below are
                        // skipped for this case.
                        return;
                }                               
                                
                problem.Status = PCSpeedUp.Resources.StringLangs.Fixed;

                // The record is deleted only after the registry call succeeded; if the helper
                // throws, the record stays in the database.
                Database.DB.DeleteRegistryProblem("RESTORE", problem, _restorationPoint);
            }
            catch (Exception ex)
            {
                Misc.Logger.Instance.LogException(ex);
                problem.Status = PCSpeedUp.Resources.StringLangs.Failed;
            }
        }
    }
}
