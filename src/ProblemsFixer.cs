/*
 * Applies the selected fixes from a scan list on a BackgroundWorker thread, sending each problem
 * by its type to a registry, junk-file or toolbar handler. Registry fixes go through the registry
 * helper and are then recorded under "RESTORE" in the database. File deletions try an in-process
 * call first and fall back to the service proxy. Toolbar problems are rebuilt as registry or file
 * problems and run through those same handlers. Handlers report their outcome in the problem's
 * Status instead of throwing, and progress is reported once per item.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PCSpeedUp
{
    public class ProblemsFixer
    {
        /// <summary>
        /// Used to report progress per item; together with _dwea it is also passed on to the
        /// power-plan fix.
        /// </summary>
        private BackgroundWorker _worker;
        private DoWorkEventArgs _dwea;

        public ProblemsFixer(BackgroundWorker worker, DoWorkEventArgs dwea)
        {
            _worker = worker;
            _dwea = dwea;
        }

        /// <summary>
        /// Walks every item, selected or not, so progress reaches 100 even when only some items are
        /// fixed.
        /// </summary>
        public void FixProblems<TProblem>(ObservableCollection<TProblem> collection) where TProblem : IProblem
        {
            try
            {
                int count = collection.Count;
                int curFix = 0;

                foreach (TProblem item in collection)
                {
                    IProblem problem = item;

                    try
                    {
                        if (problem.IsSelected)
                        {
                            switch (problem.Type)
                            {
                                case ProblemType.Registry:
                                    // The casts assume Type matches the concrete class; a mismatch
                                    // throws here and is only logged by the catch below, leaving
                                    // that item's Status unchanged.
                                    FixRegistryProblem((RegistryProblem)problem);
                                    break;
                                case ProblemType.JunkFile:
                                    FixJunkFileProblem((JunkFileProblem)problem);
                                    break;
                                case ProblemType.Toolbar:
                                    FixToolbarProblem((BrowserExtensionProblem)problem);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PCSpeedUp.Misc.Logger.Instance.LogException(ex);
                    }
                    finally
                    {
                        // Runs for each item whatever happened, in integer percent: with 3 items
                        // it reports 33, 66, then 100. count is nonzero whenever the loop body
                        // runs.
                        _worker.ReportProgress(++curFix * 100 / count);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by failures outside the per-item handling, such as the collection
                // changing during enumeration, which ends the loop early.
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Fix Registry problem
        /// </summary>
        /// <param name="problem"></param>
        private void FixRegistryProblem(RegistryProblem problem)
        {
            try
            {
                switch (problem.Action)
                {
                    case RegistryProblem.ActionType.DeleteValue:
                        Misc.RegistryHelper.DeleteValue(problem);
                        break;
                    case RegistryProblem.ActionType.ChangeValue:
                        Misc.RegistryHelper.ChangeValue(problem);
                        break;
                    case RegistryProblem.ActionType.CreateValue:
                        Misc.RegistryHelper.CreateValue(problem);
                        break;
                    case RegistryProblem.ActionType.DeleteKey:
                        Misc.RegistryHelper.DeleteKey(problem);
                        break;
                    case RegistryProblem.ActionType.Unknown:
                        // The power plan (BatterySaver) is set through powercfg.
                        Scanners.BatterySaver.Fix(problem, _worker, _dwea);
                        break;
                }

                // Reached after any action case, including the power-plan one, so Status becomes
                // Fixed only when the helper call did not throw.
                problem.Status = PCSpeedUp.Resources.StringLangs.Fixed;

                // The restore record is written after the registry change; if writing it throws,
                // the catch marks the problem Failed even though the registry was already changed.
                Database.DB.AddRegistryProblem("RESTORE", problem);
            }
            catch (Exception ex)
            {
                Misc.Logger.Instance.LogException(ex);
                problem.Status = PCSpeedUp.Resources.StringLangs.Failed;
            }
        }

        /// <summary>
        /// Removes what the toolbar scan found: a registry value ("key;value") or key, which the
        /// restorer can bring back, a file or a folder. An uninstaller command is not run, so it
        /// keeps its status.
        /// </summary>
        private void FixToolbarProblem(BrowserExtensionProblem problem)
        {
            try
            {
                switch (problem.ExtensionType)
                {
                    case ExtensionType.REGISTRY:
                        // Fixed as a registry problem, so it gets its restore record too; a key is
                        // recorded with an empty value name, as the scanners give it.
                        RegistryProblem registryProblem = new RegistryProblem { KeyName = problem.KeyName, ValueName = problem.ValueName ?? "",
                            Action = problem.ValueName != null ? RegistryProblem.ActionType.DeleteValue : RegistryProblem.ActionType.DeleteKey };
                        // Status is read back from the temporary problem because the handler only
                        // updates the object it is given.
                        FixRegistryProblem(registryProblem);
                        problem.Status = registryProblem.Status;
                        break;
                    case ExtensionType.FILE:
                    case ExtensionType.FOLDER:
                        // Files and folders share one path-based delete, so both become a
                        // junk-file problem.
                        JunkFileProblem fileProblem = new JunkFileProblem { Path = problem.Location };
                        FixJunkFileProblem(fileProblem);
                        problem.Status = fileProblem.Status;
                        break;
                }
            }
            catch (Exception ex)
            {
                Misc.Logger.Instance.LogException(ex);
                problem.Status = PCSpeedUp.Resources.StringLangs.Failed;
            }
        }

        /// <summary>
        /// Fix junk file problem
        /// </summary>
        /// <param name="problem"></param>
        private void FixJunkFileProblem(JunkFileProblem problem)
        {
            try
            {
                // A nonzero return means the in-process delete did not succeed, so the same path
                // is handed to the service instead.
                if (Misc.COMHelper.SysUtils.DirectoryOrFileDelete(problem.Path) != 0)
                {
                    byte[] outputBuff;

                    if (!Misc.PCSpeedUpSvcProxy.Instance.Execute(
                        "IOHelper.Delete",
                        out outputBuff,
                        problem.Path))
                    {
                        // Thrown when the service call itself fails; the catch below turns it into
                        // Failed.
                        throw new Exception("ERROR: IOHelper.Delete: Execute()");
                    }

                    // The service answers with a 32-bit result code in the first four bytes of its
                    // output, and 0 means the delete succeeded. A buffer shorter than four bytes
                    // throws and ends as Failed.
                    int result = BitConverter.ToInt32(outputBuff, 0);

                    if (result == 0)
                    {
                        problem.Status = PCSpeedUp.Resources.StringLangs.Fixed;
                    }
                    else
                    {
                        problem.Status = PCSpeedUp.Resources.StringLangs.Failed;
                    }
                }
                else
                {
                    problem.Status = PCSpeedUp.Resources.StringLangs.Fixed;
                }
            }
            catch (Exception ex)
            {
                Misc.Logger.Instance.LogException(ex);
                problem.Status = PCSpeedUp.Resources.StringLangs.Failed;
            }
        }
    }
}
