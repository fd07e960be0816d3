/*
 * Builds the problem records that scans report (registry, junk file, disk fragmentation, service,
 * browser extension) and collects them in observable collections for binding. Registry problems
 * are also written through DB.AddRegistryProblem and read back by LoadRegistryProblems. Junk-file
 * and fragmentation problems are saved to and reloaded from plain text files, one problem per
 * line. Reloading goes through the same Add helpers used during a scan, so it applies their
 * defaults as well. Only Description and IsSelected raise PropertyChanged; other properties change
 * without telling bound views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;
using PCSpeedUp.Scanners;

namespace PCSpeedUp
{
    #region Classes

    /// <summary>
    /// Base record for every problem kind. Subclasses set Type in their constructors. Type and
    /// Status raise no change notification, so set them before the object is bound.
    /// </summary>
    public class Problem : IProblem, INotifyPropertyChanged
    {
        private string description;

        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public ProblemType Type { get; set; }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                NotifyPropertyChanged("Description");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public string Status { get; set; }

        /// <summary>
        /// Defaults: not selected, empty description, and Status set to the Ignored resource
        /// string. The setters fire PropertyChanged here, but nothing has subscribed yet.
        /// </summary>
        public Problem()
        {
            Type = ProblemType.Unknown;
            IsSelected = false;
            Description = String.Empty;
            Status = PCSpeedUp.Resources.StringLangs.Ignored;
        }

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// Action stays Unknown until a caller sets it; AddRegistryProblem always supplies one.
    /// </summary>
    public class RegistryProblem : Problem, IProblem
    {
        public enum ActionType { Unknown, DeleteValue, ChangeValue, CreateValue, DeleteKey }

        public string KeyName { get; set; }

        public string ValueName { get; set; }

        public RegistryValueKind ValueKind { get; set; }

        public Object Value { get; set; }

        public Object OldValue { get; set; }

        public ActionType Action { get; set; }

        public string Category { get; set; }

        public RegistryProblem()
        {
            Type = ProblemType.Registry;
            Action = ActionType.Unknown;
        }

        /// <summary>
        /// The text holds only the key, value name, kind and action, not Value, OldValue, Category
        /// or Description.
        /// </summary>
        public override string ToString()
        {
            return String.Format("KeyName: {0}, ValueName: {1}, ValueKind: {2}, Action: {3}", KeyName, ValueName, ValueKind, Action);
        }
    }

    public class JunkFileProblem : Problem
    {
        public enum ActionType { Unknown, Delete }

        public string Path { get; set; }

        public ActionType Action { get; set; }

        public JunkFilesType FileType { get; set; }

        /// <summary>
        /// In KB.
        /// </summary>
        public double Size { get; set; }

        public JunkFileProblem()
        {
            Type = ProblemType.JunkFile;
            Action = ActionType.Unknown;
        }
    }

    /// <summary>
    /// Fragment counts are kept as strings exactly as received, so they round-trip through the text
    /// file unchanged. MediaType is not set by any helper here.
    /// </summary>
    public class DiskFragmentationProblem : Problem
    {
        public string DriveName { get; set; }

        public string FileFragments { get; set; }

        public string FolderFragments { get; set; }

        public string DriveSummary { get; set; }

        public string MediaType { get; set; }

        public DiskFragmentationProblem()
        {
            Type = ProblemType.DiskFragmentation;
        }
    }

    /// <summary>
    /// The inherited constructor makes Type Registry and Action Unknown. IsNeeded is nullable, so
    /// besides true and false it has a third, unset state.
    /// </summary>
    public class ServiceProblem : RegistryProblem
    {
        public bool? IsNeeded { get; set; }

        public LevelSafety SafetyLevel { get; set; }

        public ServiceCategory QuestionCategory { get; set; }
    }

    public class BrowserExtensionProblem : Problem
    {
        public string Name { get; set; }

        public string Location { get; set; }

        public BrowserType TypeOfBrowser { get; set; }

        public ExtensionType ExtensionType { get; set; }

        public Status ExtensionStatus { get; set; }

        public string KeyName { get; set; }

        public string ValueName { get; set; }

        /// <summary>
        /// Visibility.Visible is the enum's zero value, so all twelve flags start as Visible until
        /// a caller sets them.
        /// </summary>
        public System.Windows.Visibility IeVisibility { get; set; }
        public System.Windows.Visibility FirefoxVisibility { get; set; }
        public System.Windows.Visibility ChromeVisibility { get; set; }
        public System.Windows.Visibility IEFixedVisbility { get; set; }
        public System.Windows.Visibility IEIgnoredVisbility { get; set; }
        public System.Windows.Visibility IEFailedVisbility { get; set; }
        public System.Windows.Visibility FirefoxFixedVisbility { get; set; }
        public System.Windows.Visibility FirefoxIgnoredVisbility { get; set; }
        public System.Windows.Visibility FirefoxFailedVisbility { get; set; }
        public System.Windows.Visibility ChromeFixedVisbility { get; set; }
        public System.Windows.Visibility ChromeIgnoredVisbility { get; set; }
        public System.Windows.Visibility ChromeFailedVisbility { get; set; }

        /// <summary>
        /// Every extension kind and browser gets the same ProblemType.Toolbar.
        /// </summary>
        public BrowserExtensionProblem()
        {
            Type = ProblemType.Toolbar;
        }
    }

    /// <summary>
    /// One extension is one name, whatever browser or location it was found in.
    /// </summary>
    public class BrowserExtensionComparer : IEqualityComparer<BrowserExtensionProblem>
    {
        /// <summary>
        /// Both arguments must be non-null because Name is read directly. The == comparison is
        /// ordinal and case-sensitive, and two null names count as equal.
        /// </summary>
        public bool Equals(BrowserExtensionProblem x, BrowserExtensionProblem y)
        {
            return x.Name == y.Name;
        }

        public int GetHashCode(BrowserExtensionProblem obj)
        {
            // A null Name hashes to 0, which agrees with Equals treating two null names as equal.
            return obj.Name == null ? 0 : obj.Name.GetHashCode();
        }
    }

    /// <summary>
    /// Adds no members, so Type keeps the base default Unknown.
    /// </summary>
    public class InfectionProblem : Problem
    {
    }

    /// <summary>
    /// A row of the unnecessary services grid.
    /// </summary>
    public class PresentationService
    {
        public string Name { get; set; }

        public string IsNeeded { get; set; }
    }
     
    #endregion
   
    public static class ProblemsHelper
    {
        /// <summary>
        /// The problem is added to the collection before it is written to DB. If the DB call
        /// throws, the item is already in the collection and the exception reaches the caller.
        /// </summary>
        public static void AddRegistryProblem(ObservableCollection<RegistryProblem> collection, string category, string description, string keyName, string valueName, RegistryValueKind valueKind, object value, object oldValue, RegistryProblem.ActionType action)
        {
            RegistryProblem problem = new RegistryProblem();
            problem.Description = description;
            problem.KeyName = keyName;
            problem.ValueName = valueName;
            problem.ValueKind = valueKind;
            problem.Action = action;
            problem.Value = value;
            problem.OldValue = oldValue;
            problem.Category = category;

            collection.Add(problem);

            DB.AddRegistryProblem(category, problem);
        }

        /// <summary>
        /// Unlike registry problems, junk files are not written to DB. Description is always the
        /// JunkFiles resource string, and FileType and Size default to Other and 0 when omitted.
        /// </summary>
        public static void AddJunkFileProblem(ObservableCollection<JunkFileProblem> collection, string path, JunkFileProblem.ActionType action, JunkFilesType fileType = JunkFilesType.Other, double size = 0)
        {
            JunkFileProblem problem = new JunkFileProblem();
            problem.Description = PCSpeedUp.Resources.Strings.JunkFiles;
            problem.Path = path;
            problem.Action = action;
            problem.FileType = fileType;
            problem.Size = size;

            collection.Add(problem);
        }

        /// <summary>
        /// A drive is preselected exactly when defrag is recommended. DriveSummary is taken from
        /// diskInfo.ToString() when the problem is added, so later changes to diskInfo do not reach
        /// it.
        /// </summary>
        public static void AddDiskFragmentationProblem(ObservableCollection<DiskFragmentationProblem> collection, DiskDefragInfo diskInfo)
        {
            DiskFragmentationProblem problem = new DiskFragmentationProblem();
            problem.Description = PCSpeedUp.Resources.StringLangs.DiskDefrag;
            problem.DriveName = diskInfo.DriveName;
            problem.FileFragments = diskInfo.FileFragments;
            problem.FolderFragments = diskInfo.FolderFragments;            
            problem.DriveSummary = diskInfo.ToString();
            problem.IsSelected = diskInfo.DefragRecommended;

            collection.Add(problem);
        }

        /// <summary>
        /// Writes only paths, one per line. The 128-chars-per-item figure just sizes the initial
        /// buffer. A null collection writes nothing and leaves any existing file as it was. Errors
        /// are logged and reported, not rethrown.
        /// </summary>
        public static void SerializeJunkFileProblemsToFile(ObservableCollection<JunkFileProblem> collection, string filename)
        {
            if (collection != null)
            {
                try
                {
                    StringBuilder sb = new StringBuilder(collection.Count * 128);
                    foreach (JunkFileProblem problem in collection)
                    {
                        sb.AppendLine(problem.Path);
                    }
                    COMHelper.SysUtils.WriteAllLines(filename, sb.ToString());
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogAndReportException(ex);
                }
            }
        }

        /// <summary>
        /// Every line becomes a Delete action with FileType Other and Size 0, because only paths
        /// are stored. A missing file gives an empty collection. If an error occurs partway, the
        /// problems read so far are returned.
        /// </summary>
        public static ObservableCollection<JunkFileProblem> DeserializeJunkFileProblemsFromFile(string filename)
        {
            ObservableCollection<JunkFileProblem> collection = new ObservableCollection<JunkFileProblem>();

            try
            {
                if (Utils.FileExists(filename))
                {
                   
                    IEnumerable<string> list = FileHelper.ReadLines(filename);
                    foreach (string newproblem in list)
                    {
                        AddJunkFileProblem(collection, newproblem, JunkFileProblem.ActionType.Delete);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
            return collection;
        }

        /// <summary>
        /// Each line is Drive;FileFragments;FolderFragments;IsSelected, with the bool written as
        /// True or False. None of the fields may contain a semicolon, or the split on reload will
        /// shift them.
        /// </summary>
        public static void SerializeDiskFragmentationProblemsToFile(ObservableCollection<DiskFragmentationProblem> collection, string filename)
        {
            if (collection != null)
            {
                try
                {
                    StringBuilder sb = new StringBuilder(collection.Count * 128);
                    foreach (DiskFragmentationProblem problem in collection)
                    {
                        sb.AppendLine(String.Format("{0};{1};{2};{3}", problem.DriveName, problem.FileFragments, problem.FolderFragments, problem.IsSelected));
                    }
                    COMHelper.SysUtils.WriteAllLines(filename, sb.ToString());
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogAndReportException(ex);
                }
            }
        }

        public static ObservableCollection<DiskFragmentationProblem> DeserializeDiskFragmentationProblemsFromFile(string filename)
        {
            ObservableCollection<DiskFragmentationProblem> collection = new ObservableCollection<DiskFragmentationProblem>();

            try
            {
                if (Utils.FileExists(filename))
                {
                    IEnumerable<string> list = FileHelper.ReadLines(filename);
                    foreach (string diskProblem in list)
                    {
                        DiskDefragInfo diskInfo = new DiskDefragInfo();
                        // A line with fewer than four fields is skipped, and fields after the
                        // fourth are ignored. Example: "C:;12;3;True" splits into 4 parts and
                        // gives drive C: with DefragRecommended true, which preselects it.
                        string[] lineParams = diskProblem.Split(';');
                        if (lineParams.Length > 3)
                        {
                            bool fixRecommended = false;
                            diskInfo.DriveName = lineParams[0];
                            diskInfo.FileFragments = lineParams[1];
                            diskInfo.FolderFragments = lineParams[2];
                            // bool.TryParse ignores case. If parsing fails, fixRecommended stays
                            // false, so an unreadable flag leaves the drive unselected.
                            bool.TryParse(lineParams[3], out fixRecommended);
                            diskInfo.DefragRecommended = fixRecommended;
                            AddDiskFragmentationProblem(collection, diskInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
            return collection;
        }

        /// <summary>
        /// Never returns null. If the DB call throws, or returns null (which makes the
        /// ObservableCollection constructor throw), the error is logged with category and inserted
        /// and an empty collection is returned.
        /// </summary>
        public static ObservableCollection<RegistryProblem> LoadRegistryProblems(string category, string inserted)
        {
            ObservableCollection<RegistryProblem> problems = null;

            try
            {
                problems = new ObservableCollection<RegistryProblem>(DB.LoadRegistryProblems(category, inserted));
            }
            catch (Exception ex)
            {
                string message = String.Format("Error LoadRegistryProblems(category=[{0}], inserted=[{1}])", category, inserted);
                Logger.Instance.LogAndReportException(message, ex);
            }

            if (problems == null)
            {
                problems = new ObservableCollection<RegistryProblem>();                
            }

            return problems;
        }
    }
}
