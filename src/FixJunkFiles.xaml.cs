/*
 * Shows a dialog that splits a shared collection of junk-file results into six categories, each
 * with its own grid and summary line, and lets only one section be expanded at a time. The
 * constructor stores the collection and then runs the six Set methods. Each of them filters by
 * FileType, binds the result to a grid and counts the fixed, ignored and failed entries. The same
 * file holds plain data classes for boot records and fix history. BootGraph turns that history
 * into completed or not-completed labels for each fix category.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;
using System.Collections.ObjectModel;

namespace PCSpeedUp
{
    public partial class FixJunkFiles : ChildWindow
    {
        /// <summary>
        /// Per-category snapshots used as grid item sources. Each Set method replaces its list in
        /// the constructor, so the empty list created first stays in place only if that method's
        /// query throws before assigning.
        /// </summary>
        List<JunkFileProblem> tempInternetFiles;
        List<JunkFileProblem> tempFolders, tempJava, tempChrome, tempFirefox, tempOthers;
        /// <summary>
        /// The collection passed in by the caller; it is only read here and never modified.
        /// </summary>
        ObservableCollection<JunkFileProblem> JunkFilesCollection;

        public FixJunkFiles(ObservableCollection<JunkFileProblem> itemsSource)
        {
            InitializeComponent();

            // Must be assigned before the Set calls below, since each of them queries this
            // collection.
            JunkFilesCollection = itemsSource;

            tempInternetFiles = new List<JunkFileProblem>();
            tempFolders = new List<JunkFileProblem>();
            tempJava = new List<JunkFileProblem>();
            tempChrome = new List<JunkFileProblem>();
            tempFirefox = new List<JunkFileProblem>();
            tempOthers = new List<JunkFileProblem>();

            // Each Set call catches and logs its own exceptions, so a failure in one category
            // still lets the remaining categories fill in.
            SetInternetFiles();
            SetTempFolders();
            SetJavaFiles();
            SetChrome();
            SetFirefox();
            SetOthers();
        }

        /// <summary>
        /// Filters the entries whose FileType is Other into tempOthers, binds them to dgOthers and
        /// writes the status summary. The other five Set methods follow the same steps for their
        /// own type, grid and text block.
        /// </summary>
        void SetOthers()
        {
            try
            {
                // ToList takes a snapshot, so items added to the collection after construction do
                // not appear in this grid.
                tempOthers = (from file in JunkFilesCollection where file.FileType == JunkFilesType.Other select file).ToList();
                dgOthers.ItemsSource = tempOthers;

                // An empty category keeps its grid in the layout but makes it invisible by setting
                // Opacity to zero instead of collapsing it.
                if (tempOthers.Count == 0)
                    dgOthers.Opacity = 0;

                // Status is compared with the localized strings, so an entry whose Status holds
                // any other text is counted in none of the three totals, and the totals can add up
                // to less than the list count.
                int ignored = (from file in tempOthers where file.Status == StringLangs.Ignored select file).Count();
                int repaired = (from file in tempOthers where file.Status == StringLangs.Fixed select file).Count();
                int failed = (from file in tempOthers where file.Status == StringLangs.Failed select file).Count();

                // Labels come first and counts second, in the order fixed, ignored, failed. For
                // example, two fixed, one ignored and none failed gives the fixed label with 2,
                // the ignored label with 1 and the failed label with 0, each pair separated by
                // three spaces.
                txtOthersItems.Text = string.Format("{0}: {1}   {2}: {3}   {4}: {5}", StringLangs.Fixed, repaired, StringLangs.Ignored, ignored, StringLangs.Failed, failed);
            }
            catch (System.Exception ex)
            {
                // Logging here keeps a bad entry in this category from aborting the constructor.
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same steps as SetOthers for FirefoxCache entries, bound to dgFirefox and summarized in
        /// txtFirefoxItems.
        /// </summary>
        void SetFirefox()
        {
            try
            {
                tempFirefox = (from file in JunkFilesCollection where file.FileType == JunkFilesType.FirefoxCache select file).ToList();
                dgFirefox.ItemsSource = tempFirefox;

                if (tempFirefox.Count == 0)
                    dgFirefox.Opacity = 0;

                int ignored = (from file in tempFirefox where file.Status == StringLangs.Ignored select file).Count();
                int repaired = (from file in tempFirefox where file.Status == StringLangs.Fixed select file).Count();
                int failed = (from file in tempFirefox where file.Status == StringLangs.Failed select file).Count();

                txtFirefoxItems.Text = string.Format("{0}: {1}   {2}: {3}   {4}: {5}", StringLangs.Fixed, repaired, StringLangs.Ignored, ignored, StringLangs.Failed, failed);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same steps as SetOthers for ChromeCache entries, bound to dgChrome and summarized in
        /// txtChromeItems.
        /// </summary>
        void SetChrome()
        {
            try
            {
                tempChrome = (from file in JunkFilesCollection where file.FileType == JunkFilesType.ChromeCache select file).ToList();
                dgChrome.ItemsSource = tempChrome;

                if (tempChrome.Count == 0)
                    dgChrome.Opacity = 0;

                int ignored = (from file in tempChrome where file.Status == StringLangs.Ignored select file).Count();
                int repaired = (from file in tempChrome where file.Status == StringLangs.Fixed select file).Count();
                int failed = (from file in tempChrome where file.Status == StringLangs.Failed select file).Count();

                txtChromeItems.Text = string.Format("{0}: {1}   {2}: {3}   {4}: {5}", StringLangs.Fixed, repaired, StringLangs.Ignored, ignored, StringLangs.Failed, failed);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same steps as SetOthers for JavaFiles entries, bound to dgJavaFiles and summarized in
        /// txtJavaItems.
        /// </summary>
        void SetJavaFiles()
        {
            try
            {
                tempJava = (from file in JunkFilesCollection where file.FileType == JunkFilesType.JavaFiles select file).ToList();
                dgJavaFiles.ItemsSource = tempJava;

                if (tempJava.Count == 0)
                    dgJavaFiles.Opacity = 0;

                int ignored = (from file in tempJava where file.Status == StringLangs.Ignored select file).Count();
                int repaired = (from file in tempJava where file.Status == StringLangs.Fixed select file).Count();
                int failed = (from file in tempJava where file.Status == StringLangs.Failed select file).Count();

                txtJavaItems.Text = string.Format("{0}: {1}   {2}: {3}   {4}: {5}", StringLangs.Fixed, repaired, StringLangs.Ignored, ignored, StringLangs.Failed, failed);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same steps as SetOthers for TemporaryFolders entries, bound to dgTemporaryFolders and
        /// summarized in txtTempFoldersItems.
        /// </summary>
        void SetTempFolders()
        {
            try
            {
                tempFolders = (from file in JunkFilesCollection where file.FileType == JunkFilesType.TemporaryFolders select file).ToList();
                dgTemporaryFolders.ItemsSource = tempFolders;

                if (tempFolders.Count == 0)
                    dgTemporaryFolders.Opacity = 0;

                int ignored = (from file in tempFolders where file.Status == StringLangs.Ignored select file).Count();
                int repaired = (from file in tempFolders where file.Status == StringLangs.Fixed select file).Count();
                int failed = (from file in tempFolders where file.Status == StringLangs.Failed select file).Count();

                txtTempFoldersItems.Text = string.Format("{0}: {1}   {2}: {3}   {4}: {5}", StringLangs.Fixed, repaired, StringLangs.Ignored, ignored, StringLangs.Failed, failed);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same steps as SetOthers for TemporaryInternetFiles entries, bound to
        /// dgTemporaryInternetFiles and summarized in txtInternetFilesItems.
        /// </summary>
        void SetInternetFiles()
        {
            try
            {
                tempInternetFiles = (from file in JunkFilesCollection where file.FileType == JunkFilesType.TemporaryInternetFiles select file).ToList();
                dgTemporaryInternetFiles.ItemsSource = tempInternetFiles;

                if (tempInternetFiles.Count == 0)
                    dgTemporaryInternetFiles.Opacity = 0;

                int ignored = (from file in tempInternetFiles where file.Status == StringLangs.Ignored select file).Count();
                int repaired = (from file in tempInternetFiles where file.Status == StringLangs.Fixed   select file).Count();
                int failed  = (from file in tempInternetFiles where file.Status == StringLangs.Failed  select file).Count();

                txtInternetFilesItems.Text = string.Format("{0}: {1}   {2}: {3}   {4}: {5}",StringLangs.Fixed, repaired, StringLangs.Ignored, ignored, StringLangs.Failed, failed);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Gives the sections accordion behaviour. When one Expander opens, every other Expander
        /// directly inside stcMainPanel whose Tag text differs is closed. Children that are not
        /// Expanders are skipped.
        /// </summary>
        private void exp_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var exp = sender as Expander;
                if (stcMainPanel != null)
                {
                    foreach (var element in stcMainPanel.Children)
                    {
                        if (element is Expander)
                        {
                            var elem = element as Expander;
                            // Tags are compared by their string form, so an Expander whose Tag has
                            // the same text as the opened one counts as the same section and is
                            // left open.
                            if (elem.Tag.ToString() != exp.Tag.ToString())
                                elem.IsExpanded = false;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while collapsing the other sections is logged, and the opened
                // section stays as it is.
                Logger.Instance.LogAndReportException(ex);
            }
        }
    }

    /// <summary>
    /// Plain data holder for one boot: its timestamp and two integer durations.
    /// </summary>
    public class WindowsBoottime
    {
        public System.DateTime TimeCreated { get; set; }
        public int BootTime { get; set; }
        public int UserLogonWaitDuration { get; set; }
    }

    /// <summary>
    /// One recorded optimization run: its ID, start and end times, and one flag per fix category
    /// that BootGraph's label properties test.
    /// </summary>
    public class FixesGraph
    {
        public long ID { get; set; }
        public System.DateTime Start { get; set; }
        public System.DateTime End { get; set; }
        public bool SystemStartup { get; set; }
        public bool BackgroundApp { get; set; }
        public bool Services { get; set; }
        public bool Defrag { get; set; }
        public bool System { get; set; }
        public bool JunkFiles { get; set; }
        public bool Status { get; set; }
    }

    /// <summary>
    /// Adds fix history and counters to BootDetails and builds a status label for each fix category
    /// from that history. Each label is null when the history is null or empty.
    /// </summary>
    public class BootGraph : BootDetails
    {
        private double size;

        public int OptimizationCounter { get; set; }
        public int USBCacheActive { get; set; }
        public ObservableCollection<FixesGraph> FixesGraphStats { get; set; }

        /// <summary>
        /// Null when there is no history; otherwise returns the final entry in FixesGraphStats
        /// whose End text is non-empty.
        /// </summary>
        public FixesGraph LastFix { get {
            if (FixesGraphStats != null && FixesGraphStats.Any())
                return FixesGraphStats.Last(fix => fix.End.ToString() != string.Empty);
            else
                return null;
            }
        }

        /// <summary>
        /// LastOrDefault returns non-null when any entry has the flag set, so a category reads
        /// Completed once any recorded run included it, not only the latest run. In the format,
        /// placeholder 1 is the category name and placeholder 0 the state, which gives the junk
        /// files label, a colon, then the completed or not-completed label.
        /// </summary>
        public string JunkFiles { get {
            if (FixesGraphStats != null && FixesGraphStats.Any())
                return string.Format("{1}: {0}", FixesGraphStats.LastOrDefault(fix => fix.JunkFiles) != null ? StringLangs.Completed : StringLangs.NotCompleted, StringLangs.Junk_Files);
            else
                return null;
            }}

        /// <summary>
        /// Same rule as JunkFiles, using the System flag and the system network settings label.
        /// </summary>
        public string System { get {
            if (FixesGraphStats != null && FixesGraphStats.Any())
                return string.Format("{1}: {0}", FixesGraphStats.LastOrDefault(fix => fix.System) != null ? StringLangs.Completed : StringLangs.NotCompleted, StringLangs.SystemNetworkSettings);
            else
                return null;
            }}

        /// <summary>
        /// Same rule as JunkFiles, using the Defrag flag and the disk defrag label.
        /// </summary>
        public string Defrag { get {
            if (FixesGraphStats != null && FixesGraphStats.Any())
                return string.Format("{1}: {0}", FixesGraphStats.LastOrDefault(fix => fix.Defrag) != null ? StringLangs.Completed : StringLangs.NotCompleted, StringLangs.DiskDefrag);
            else
                return null;
            }}

        /// <summary>
        /// Same rule as JunkFiles, using the BackgroundApp flag and the background applications
        /// label.
        /// </summary>
        public string BackgroundApp { get {
            if (FixesGraphStats != null && FixesGraphStats.Any())
                return string.Format("{1}: {0}", FixesGraphStats.LastOrDefault(fix => fix.BackgroundApp) != null ? StringLangs.Completed : StringLangs.NotCompleted, StringLangs.BackgroundApplications);
            else
                return null;
            }}

        /// <summary>
        /// Same rule as JunkFiles, using the Services flag and the unnecessary services label.
        /// </summary>
        public string Services { get {
            if (FixesGraphStats != null && FixesGraphStats.Any())
                return string.Format("{1}: {0}", FixesGraphStats.LastOrDefault(fix => fix.Services) != null ? StringLangs.Completed : StringLangs.NotCompleted, StringLangs.UnnecessaryServices);
            else
                return null;
            }}

        /// <summary>
        /// Same rule as JunkFiles, using the SystemStartup flag and its label.
        /// </summary>
        public string SystemStartup { get {
            if (FixesGraphStats != null && FixesGraphStats.Any())
                return string.Format("{1}: {0}", FixesGraphStats.LastOrDefault(fix => fix.SystemStartup) != null ? StringLangs.Completed : StringLangs.NotCompleted, StringLangs.SystemStartup);
            else
                return null;
            }}

        /// <summary>
        /// Plain wrapper around the size field, with no validation or change notification.
        /// </summary>
        public double Size
        {
            get { return size; }
            set { size = value; }
        }
    }
}
