/*
 * Shows a list of scan or fix results in one data grid inside a child window. Each of the four
 * constructors binds a differently typed result collection to the same grid, so every result kind
 * shares one column layout. After construction, PrepareProblemDetailsView picks which of the
 * grid's columns, by index 0 to 14, are shown for a problem category and for fix versus non-fix
 * results. The OK button closes the window with a positive dialog result.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using PCSpeedUp.Misc;

namespace PCSpeedUp
{
    public partial class FixResultPopup : ChildWindow
    {
        /// <summary>
        /// Binds boot application summaries. InitializeComponent has to run first because it
        /// creates DataListResultsViewDG, which the next lines and PrepareProblemDetailsView both
        /// use.
        /// </summary>
        public FixResultPopup(SynchronisedObservableCollection<BootApplicationSummary> itemsSource)
        {
            InitializeComponent();
            // Setting the source to null first detaches any earlier source before the given
            // collection becomes the grid's rows. The grid then reads items straight from that
            // collection rather than from a copy.
            DataListResultsViewDG.ItemsSource = null;
            DataListResultsViewDG.ItemsSource = itemsSource;
        }
        /// <summary>
        /// Same binding as the other constructors, for disk fragmentation problems.
        /// </summary>
        public FixResultPopup(SynchronisedObservableCollection<DiskFragmentationProblem> itemsSource)
        {
            InitializeComponent();
            DataListResultsViewDG.ItemsSource = null;
            DataListResultsViewDG.ItemsSource = itemsSource;
        }

        /// <summary>
        /// Same binding, for service problems.
        /// </summary>
        public FixResultPopup(SynchronisedObservableCollection<ServiceProblem> itemsSource)
        {
            InitializeComponent();
            DataListResultsViewDG.ItemsSource = null;
            DataListResultsViewDG.ItemsSource = itemsSource;
        }

        /// <summary>
        /// Same binding, but for a plain ObservableCollection of browser extension problems rather
        /// than the synchronised collection type.
        /// </summary>
        public FixResultPopup(ObservableCollection<BrowserExtensionProblem> itemsSource)
        {
            InitializeComponent();
            DataListResultsViewDG.ItemsSource = null;
            DataListResultsViewDG.ItemsSource = itemsSource;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a ChildWindow closes it, and the opener can read true as the
            // outcome.
            DialogResult = true;
        }
        /// <summary>
        /// Shows or hides grid columns by fixed index for one problem category. Columns a branch
        /// does not name keep whatever visibility they had from the XAML or from an earlier call.
        /// The grid must therefore have at least 15 columns for every branch to finish.
        /// </summary>
        public void PrepareProblemDetailsView(ProblemType type, MainWindow.TypeOfProblem typeOfProblem)
        {
            try
            {
                // There is no default case, so any ProblemType not listed here changes no columns.
                switch (type)
                {
                    case ProblemType.Registry:

                        // Every branch treats FixProblem as one case and all other TypeOfProblem
                        // values as the else case.
                        if (typeOfProblem == MainWindow.TypeOfProblem.FixProblem)
                        {
                            // Example for Registry with FixProblem: columns 3, 4 and 5 become
                            // visible and columns 1, 2 and 6 to 14 are collapsed. Column 0 is left
                            // as it was.
                            DataListResultsViewDG.Columns[1].Visibility =
                                Visibility.Collapsed;
                            DataListResultsViewDG.Columns[2].Visibility =
                                Visibility.Collapsed;
                            // A chained assignment hands the single value on the last line to
                            // every column in the chain, so here columns 3, 4 and 5 all become
                            // Visible.
                            DataListResultsViewDG.Columns[3].Visibility =
                            DataListResultsViewDG.Columns[4].Visibility =
                            DataListResultsViewDG.Columns[5].Visibility =
                            Visibility.Visible;
                            DataListResultsViewDG.Columns[6].Visibility =
                            DataListResultsViewDG.Columns[7].Visibility =
                            DataListResultsViewDG.Columns[8].Visibility =
                            DataListResultsViewDG.Columns[9].Visibility =
                            DataListResultsViewDG.Columns[10].Visibility =
                            DataListResultsViewDG.Columns[11].Visibility =
                            Visibility.Collapsed;
                        }
                        else
                        {
                            // Registry outside FixProblem shows columns 3 and 4 and collapses 5 to
                            // 9. Together with the shared lines below, columns 0, 1, 2, 10 and 11
                            // are left untouched.
                            DataListResultsViewDG.Columns[3].Visibility =
                                Visibility.Visible;
                            DataListResultsViewDG.Columns[4].Visibility =
                                Visibility.Visible;
                            DataListResultsViewDG.Columns[5].Visibility =
                            DataListResultsViewDG.Columns[6].Visibility =
                            DataListResultsViewDG.Columns[7].Visibility =
                            DataListResultsViewDG.Columns[8].Visibility =
                            DataListResultsViewDG.Columns[9].Visibility =
                            Visibility.Collapsed;

                        }
                        // Runs after either Registry branch, so columns 12 to 14 are collapsed
                        // whichever result kind is shown.
                        DataListResultsViewDG.Columns[12].Visibility =
                        DataListResultsViewDG.Columns[13].Visibility =
                        DataListResultsViewDG.Columns[14].Visibility =
                            Visibility.Collapsed;

                        break;
                    case ProblemType.JunkFile:

                        if (typeOfProblem == MainWindow.TypeOfProblem.FixProblem)
                        {
                            // JunkFile with FixProblem leaves only column 2 among columns 1 to 14
                            // visible. Column 0 keeps its earlier state.
                            DataListResultsViewDG.Columns[1].Visibility =
                                Visibility.Collapsed;
                            DataListResultsViewDG.Columns[2].Visibility =
                                Visibility.Visible;

                            DataListResultsViewDG.Columns[3].Visibility =
                            DataListResultsViewDG.Columns[4].Visibility =
                            DataListResultsViewDG.Columns[5].Visibility =
                            DataListResultsViewDG.Columns[6].Visibility =
                            DataListResultsViewDG.Columns[7].Visibility =
                            DataListResultsViewDG.Columns[8].Visibility =
                            DataListResultsViewDG.Columns[9].Visibility =
                            DataListResultsViewDG.Columns[10].Visibility =
                            DataListResultsViewDG.Columns[11].Visibility =
                            Visibility.Collapsed;
                        }
                        else
                        {
                            // JunkFile outside FixProblem shows column 6 alone among columns 3 to
                            // 9. Columns 0, 1, 2, 10 and 11 are not changed here.
                            DataListResultsViewDG.Columns[3].Visibility =
                            DataListResultsViewDG.Columns[4].Visibility =
                            DataListResultsViewDG.Columns[5].Visibility =
                                Visibility.Collapsed;
                            DataListResultsViewDG.Columns[6].Visibility =
                                Visibility.Visible;
                            DataListResultsViewDG.Columns[7].Visibility =
                            DataListResultsViewDG.Columns[8].Visibility =
                            DataListResultsViewDG.Columns[9].Visibility =
                                Visibility.Collapsed;

                        }
                        // Shared by both JunkFile branches, like the Registry tail.
                        DataListResultsViewDG.Columns[12].Visibility =
                        DataListResultsViewDG.Columns[13].Visibility =
                        DataListResultsViewDG.Columns[14].Visibility =
                            Visibility.Collapsed;

                        break;

                    case ProblemType.DiskFragmentation:


                        if (typeOfProblem == MainWindow.TypeOfProblem.FixProblem)
                        {
                            // DiskFragmentation with FixProblem shows columns 1, 6, 7 and 8. It
                            // collapses 2 to 5 here and 9 to 11 below, and the shared tail
                            // collapses 12 to 14.
                            DataListResultsViewDG.Columns[1].Visibility =
                                Visibility.Visible;
                            DataListResultsViewDG.Columns[2].Visibility =
                            DataListResultsViewDG.Columns[3].Visibility =
                            DataListResultsViewDG.Columns[4].Visibility =
                            DataListResultsViewDG.Columns[5].Visibility =
                                Visibility.Collapsed;
                            DataListResultsViewDG.Columns[6].Visibility =
                            DataListResultsViewDG.Columns[7].Visibility =
                            DataListResultsViewDG.Columns[8].Visibility =
                                Visibility.Visible;
                            DataListResultsViewDG.Columns[9].Visibility =
                            DataListResultsViewDG.Columns[10].Visibility =
                            DataListResultsViewDG.Columns[11].Visibility =
                                Visibility.Collapsed;
                        }
                        else
                        {
                            // DiskFragmentation outside FixProblem collapses 3 to 6 and shows 7, 8
                            // and 9. Columns 0, 1, 2, 10 and 11 keep their earlier visibility.
                            DataListResultsViewDG.Columns[3].Visibility =
                            DataListResultsViewDG.Columns[4].Visibility =
                            DataListResultsViewDG.Columns[5].Visibility =
                            DataListResultsViewDG.Columns[6].Visibility =
                                Visibility.Collapsed;
                            DataListResultsViewDG.Columns[7].Visibility =
                            DataListResultsViewDG.Columns[8].Visibility =
                            DataListResultsViewDG.Columns[9].Visibility =
                                Visibility.Visible;
                        }
                        DataListResultsViewDG.Columns[12].Visibility =
                        DataListResultsViewDG.Columns[13].Visibility =
                        DataListResultsViewDG.Columns[14].Visibility =
                            Visibility.Collapsed;
                        break;
                    // Toolbar is the only case that touches column 0. It has no else branch and no
                    // shared tail, so non-fix toolbar results change no columns.
                    case ProblemType.Toolbar:

                        if (typeOfProblem == MainWindow.TypeOfProblem.FixProblem)
                        {
                            // FixProblem collapses columns 0 to 11, leaving columns 12 to 14 as
                            // the only visible ones.
                            DataListResultsViewDG.Columns[0].Visibility =
                            DataListResultsViewDG.Columns[1].Visibility =
                            DataListResultsViewDG.Columns[2].Visibility =
                            DataListResultsViewDG.Columns[3].Visibility =
                            DataListResultsViewDG.Columns[4].Visibility =
                            DataListResultsViewDG.Columns[5].Visibility =
                            DataListResultsViewDG.Columns[6].Visibility =
                            DataListResultsViewDG.Columns[7].Visibility =
                            DataListResultsViewDG.Columns[8].Visibility =
                            DataListResultsViewDG.Columns[9].Visibility =
                            DataListResultsViewDG.Columns[10].Visibility =
                            DataListResultsViewDG.Columns[11].Visibility =
                                Visibility.Collapsed;
                            DataListResultsViewDG.Columns[12].Visibility =
                            DataListResultsViewDG.Columns[13].Visibility =
                            DataListResultsViewDG.Columns[14].Visibility =
                                Visibility.Visible;
                        }
                        break;

                    case ProblemType.Unknown:

                        // Unknown with FixProblem shows columns 9, 10 and 11 and collapses 1 to 8
                        // and 12 to 14, leaving column 0 as it was. Outside FixProblem nothing is
                        // changed.
                        if (typeOfProblem == MainWindow.TypeOfProblem.FixProblem)
                        {
                            DataListResultsViewDG.Columns[1].Visibility =
                            DataListResultsViewDG.Columns[2].Visibility =
                            DataListResultsViewDG.Columns[3].Visibility =
                            DataListResultsViewDG.Columns[4].Visibility =
                            DataListResultsViewDG.Columns[5].Visibility =
                            DataListResultsViewDG.Columns[6].Visibility =
                            DataListResultsViewDG.Columns[7].Visibility =
                            DataListResultsViewDG.Columns[8].Visibility =
                                Visibility.Collapsed;
                            DataListResultsViewDG.Columns[9].Visibility =
                            DataListResultsViewDG.Columns[10].Visibility =
                            DataListResultsViewDG.Columns[11].Visibility =
                                Visibility.Visible;
                            DataListResultsViewDG.Columns[12].Visibility =
                            DataListResultsViewDG.Columns[13].Visibility =
                            DataListResultsViewDG.Columns[14].Visibility =
                                Visibility.Collapsed;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an index past the grid's last column, is logged and
                // reported and not rethrown. Changes made before the failure stay in place and the
                // popup remains usable.
                Logger.Instance.LogAndReportException(ex);
            }
        }
    }
}
