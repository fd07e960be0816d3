/*
 * Shows the junk-file scan results in six categories and keeps the user's choice of what to clean
 * in sync with the main window. The constructor splits App.JunkFilesCollection by FileType into
 * one list per category and binds each list to its grid. It then computes each category's selected
 * count and selected size and fills in the labels. Clicks on single items or on a category's check
 * box update the shared IsSelected flags and the per-category counters. After each click,
 * DisplayTotalSize, RefreshMainSelectedColumn and SetMainCheckBox push the totals to this window
 * and to the main window's junk-files button and check box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using PCSpeedUp.Misc;

namespace PCSpeedUp
{
    public partial class JunkFilesControl : ChildWindow
    {
        /// <summary>
        /// Parent window whose junk-files button text and check box this control updates after
        /// every selection change.
        /// </summary>
        MainWindow mainWindow;
        /// <summary>
        /// Per-category sum of Size over the selected items. These six values are added up by
        /// DisplayTotalSize, so each one must be refreshed whenever its category's selection
        /// changes.
        /// </summary>
        double sizeInternetFiles;
        double sizeTempFolders;
        double sizeJava;
        double sizeChrome;
        double sizeFirefox;
        double sizeOthers;

        /// <summary>
        /// One list per category, filtered from App.JunkFilesCollection by FileType and used as the
        /// ItemsSource of the matching data grid.
        /// </summary>
        List<JunkFileProblem> tempInternetFiles;
        List<JunkFileProblem> tempFolders;
        List<JunkFileProblem> tempJava;
        List<JunkFileProblem> tempChrome;
        List<JunkFileProblem> tempFirefox;
        List<JunkFileProblem> tempOthers;

        /// <summary>
        /// Per-category count of selected items. The six counts are summed by
        /// RefreshMainSelectedColumn and compared with the size of the whole collection.
        /// </summary>
        int selectedInternetFiles_;
        int selectedFolders_;
        int selectedJava_;
        int selectedChrome_;
        int selectedFirefox_;
        int selectedOthers_;
        /// <summary>
        /// Builds the category lists and initial counters from the app-wide collection. Any
        /// exception during setup is logged and reported instead of being thrown to the caller.
        /// </summary>
        public JunkFilesControl(MainWindow parent)
        {
            try
            {
                this.InitializeComponent();

                mainWindow = parent;

                tempInternetFiles = new List<JunkFileProblem>();
                tempFolders = new List<JunkFileProblem>();
                tempJava = new List<JunkFileProblem>();
                tempChrome = new List<JunkFileProblem>();
                tempFirefox = new List<JunkFileProblem>();
                tempOthers = new List<JunkFileProblem>();

                // A category with no items keeps its grid in the layout but makes it fully
                // transparent.
                tempInternetFiles = App.JunkFilesCollection.Where(file => file.FileType == JunkFilesType.TemporaryInternetFiles).ToList();
                if (tempInternetFiles.Count == 0)
                    grdTempInternetFiles.Opacity = 0;

                tempFolders = App.JunkFilesCollection.Where(file => file.FileType == JunkFilesType.TemporaryFolders).ToList();
                if (tempFolders.Count == 0)
                    grdTempFolders.Opacity = 0;

                tempJava = App.JunkFilesCollection.Where(file => file.FileType == JunkFilesType.JavaFiles).ToList();
                if (tempJava.Count == 0)
                    grdJava.Opacity = 0;

                tempChrome = App.JunkFilesCollection.Where(file => file.FileType == JunkFilesType.ChromeCache).ToList();
                if (tempChrome.Count == 0)
                    grdChrome.Opacity = 0;

                tempFirefox = App.JunkFilesCollection.Where(file => file.FileType == JunkFilesType.FirefoxCache).ToList();
                if (tempFirefox.Count == 0)
                    grdFirefox.Opacity = 0;

                tempOthers = App.JunkFilesCollection.Where(file => file.FileType == JunkFilesType.Other).ToList();
                if (tempOthers.Count == 0)
                    grdOther.Opacity = 0;

                dgChrome.ItemsSource = tempChrome;
                dgFirefox.ItemsSource = tempFirefox;
                dgOthers.ItemsSource = tempOthers;
                dgTemporaryFolders.ItemsSource = tempFolders;
                dgTemporaryInternetFiles.ItemsSource = tempInternetFiles;
                dgJavaFiles.ItemsSource = tempJava;

                // The category check box starts checked if at least one item of that category is
                // already selected, even when not all of them are.
                selectedInternetFiles_ = tempInternetFiles.Where(file => file.IsSelected == true).Count();
                chbxMainInternetFiles.IsChecked = selectedInternetFiles_ > 0 ? true : false;

                selectedFolders_ = tempFolders.Where(file => file.IsSelected == true).Count();
                chbxMainTemporaryFolders.IsChecked = selectedFolders_ > 0 ? true : false;

                selectedJava_ = tempJava.Where(file => file.IsSelected == true).Count();
                chbxMainJavaFiles.IsChecked = selectedJava_ > 0 ? true : false;

                selectedChrome_ = tempChrome.Where(file => file.IsSelected == true).Count();
                chbxMainChromeCache.IsChecked = selectedChrome_ > 0 ? true : false;

                selectedFirefox_ = tempFirefox.Where(file => file.IsSelected == true).Count();
                chbxMainFirefoxCache.IsChecked = selectedFirefox_ > 0 ? true : false;

                selectedOthers_ = tempOthers.Where(file => file.IsSelected == true).Count();
                chbxMainOthers.IsChecked = selectedOthers_ > 0 ? true : false;

                // Unselected items add 0, so for example selected sizes of 500 and 1500 plus one
                // unselected 800 give 2000.
                sizeInternetFiles = tempInternetFiles.Sum(file => file.IsSelected ? file.Size : 0);
                sizeTempFolders = tempFolders.Sum(file => file.IsSelected ? file.Size : 0);
                sizeJava = tempJava.Sum(file => file.IsSelected ? file.Size : 0);
                sizeChrome = tempChrome.Sum(file => file.IsSelected ? file.Size : 0);
                sizeFirefox = tempFirefox.Sum(file => file.IsSelected ? file.Size : 0);
                sizeOthers = tempOthers.Sum(file => file.IsSelected ? file.Size : 0);

                // Format places the total count first, then the Items text, then the SelectedItems
                // text and finally the selected count, for example "12 <Items>, <SelectedItems>:
                // 5".
                txtInternetFilesItems.Text = String.Format("{0} {2}, {3}: {1}", tempInternetFiles.Count, selectedInternetFiles_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                txtTempFoldersItems.Text = String.Format("{0} {2}, {3}: {1}", tempFolders.Count, selectedFolders_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                txtJavaItems.Text = String.Format("{0} {2}, {3}: {1}", tempJava.Count, selectedJava_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                txtChromeItems.Text = String.Format("{0} {2}, {3}: {1}", tempChrome.Count, selectedChrome_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                txtFirefoxItems.Text = String.Format("{0} {2}, {3}: {1}", tempFirefox.Count, selectedFirefox_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                txtOthersItems.Text = String.Format("{0} {2}, {3}: {1}", tempOthers.Count, selectedOthers_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                // The first total is summed over the whole collection rather than from the six
                // size fields. Later updates go through DisplayTotalSize, which uses the fields.
                CalculateSizeFiles();
                SetMainCheckBox();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Handles a click on a single item's check box. The sender's Tag names the category, and
        /// only that category's counters, check box and label are recomputed. The counts are
        /// recounted from the items' IsSelected values rather than stepped by one. A Tag matching
        /// no case still refreshes the totals, using the stored values.
        /// </summary>
        private void CheckItems_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chbx = sender as CheckBox;
                if (chbx != null)
                {
                    // A null Tag makes ToString throw here, and the exception is logged by the
                    // catch below.
                    switch (chbx.Tag.ToString())
                    {
                        case "TemporaryInternetFiles":
                            selectedInternetFiles_ = tempInternetFiles.Where(file => file.IsSelected == true).Count();
                            chbxMainInternetFiles.IsChecked = selectedInternetFiles_ > 0 ? true : false;
                            sizeInternetFiles = tempInternetFiles.Sum(file => file.IsSelected ? file.Size : 0);
                            txtInternetFilesItems.Text = String.Format("{0} {2}, {3}: {1}", tempInternetFiles.Count, selectedInternetFiles_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                            break;

                        case "TemporaryFolders":
                            selectedFolders_ = tempFolders.Where(file => file.IsSelected == true).Count();
                            chbxMainTemporaryFolders.IsChecked = selectedFolders_ > 0 ? true : false;
                            sizeTempFolders = tempFolders.Sum(file => file.IsSelected ? file.Size : 0);
                            txtTempFoldersItems.Text = String.Format("{0} {2}, {3}: {1}", tempFolders.Count, selectedFolders_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                            break;

                        case "JavaFiles":
                            selectedJava_ = tempJava.Where(file => file.IsSelected == true).Count();
                            chbxMainJavaFiles.IsChecked = selectedJava_ > 0 ? true : false;
                            sizeJava = tempJava.Sum(file => file.IsSelected ? file.Size : 0);
                            txtJavaItems.Text = String.Format("{0} {2}, {3}: {1}", tempJava.Count, selectedJava_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                            break;

                        case "ChromeCache":
                            selectedChrome_ = tempChrome.Where(file => file.IsSelected == true).Count();
                            // For Chrome the result is also stored in App.chbx_chrome_cache before
                            // it is applied to the category check box, and the Firefox case does
                            // the same with App.chbx_ff_cache.
                            chbxMainChromeCache.IsChecked = (App.chbx_chrome_cache = selectedChrome_ > 0 ? true : false);
                            sizeChrome = tempChrome.Sum(file => file.IsSelected ? file.Size : 0);
                            txtChromeItems.Text = String.Format("{0} {2}, {3}: {1}", tempChrome.Count, selectedChrome_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                            break;

                        case "FirefoxCache":
                            selectedFirefox_ = tempFirefox.Where(file => file.IsSelected == true).Count();
                            chbxMainFirefoxCache.IsChecked = (App.chbx_ff_cache = selectedFirefox_ > 0 ? true : false);
                            sizeFirefox = tempFirefox.Sum(file => file.IsSelected ? file.Size : 0);
                            txtFirefoxItems.Text = String.Format("{0} {2}, {3}: {1}", tempFirefox.Count, selectedFirefox_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                            break;

                        case "Other":
                            selectedOthers_ = tempOthers.Where(file => file.IsSelected == true).Count();
                            chbxMainOthers.IsChecked = selectedOthers_ > 0 ? true : false;
                            sizeOthers = tempOthers.Sum(file => file.IsSelected ? file.Size : 0);
                            txtOthersItems.Text = String.Format("{0} {2}, {3}: {1}", tempOthers.Count, selectedOthers_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                            break;
                    }

                    // Runs after the switch so the main window sees the updated count of the
                    // category just changed, together with the other five stored counts.
                    RefreshMainSelectedColumn(
                        selectedInternetFiles_,
                        selectedFolders_,
                        selectedJava_,
                        selectedChrome_,
                        selectedFirefox_,
                        selectedOthers_);

                    DisplayTotalSize(
                        sizeInternetFiles,
                        sizeTempFolders,
                        sizeJava,
                        sizeChrome,
                        sizeFirefox,
                        sizeOthers);
                    // Runs last because it reads the category check boxes that the switch may have
                    // just changed.
                    SetMainCheckBox();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Sets the main window's junk-files button text from the six counts. When their sum equals
        /// the size of the whole collection it shows the AllSelected text. Otherwise it replaces
        /// the "{PROBLEMS}" token in btnSelected with the sum, for example 3+0+2+0+0+1 = 6 out of
        /// 10 gives the btnSelected text with 6 in it. An empty collection with no selections also
        /// counts as all selected, since 0 equals 0.
        /// </summary>
        void RefreshMainSelectedColumn(int countInternetFiles, int countTempFolders, int countJava, int countChrome, int countFirefox, int countOthers)
        {
            int selectedItems = countInternetFiles + countTempFolders + countJava + countChrome + countFirefox + countOthers;
            mainWindow.btnJunkFilesSelected.Content =
                        (selectedItems == App.JunkFilesCollection.Count)
                        ? PCSpeedUp.Resources.StringLangs.AllSelected
                        : PCSpeedUp.Resources.StringLangs.btnSelected.Replace("{PROBLEMS}", selectedItems.ToString());
        }

        /// <summary>
        /// The main window's junk-files check box is checked when any one category check box is
        /// checked. A null (indeterminate) state counts as unchecked.
        /// </summary>
        void SetMainCheckBox()
        {
            mainWindow.chbxJunkFiles.IsChecked =
                (chbxMainOthers.IsChecked ?? false)
                || (chbxMainTemporaryFolders.IsChecked ?? false)
                || (chbxMainJavaFiles.IsChecked ?? false)
                || (chbxMainFirefoxCache.IsChecked ?? false)
                || (chbxMainChromeCache.IsChecked ?? false)
                || (chbxMainInternetFiles.IsChecked ?? false);
        }

        /// <summary>
        /// Opens a DetailsInfo window with the button's Tag text, using Show, so this window stays
        /// usable. Buttons without a Tag do nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            if (btn.Tag != null)
            {
                DetailsInfo details = new DetailsInfo(btn.Tag.ToString());

                details.Show();
            }
        }

        /// <summary>
        /// Hides the row's show-description button when the pointer leaves a row whose description
        /// is longer than 40 characters. Rows with shorter descriptions never show the button, so
        /// there is nothing to hide.
        /// </summary>
        private void SelectedDescription_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid grdEntry = sender as Grid;
            if (grdEntry != null && grdEntry.DataContext != null)
            {
                JunkFileProblem filename = grdEntry.DataContext as JunkFileProblem;
                if (!string.IsNullOrEmpty(filename.Description) && filename.Description.Length > 40)
                {

                    // FindName looks the button up by name from the row's grid, so each row finds
                    // its own button.
                    object elementFName = grdEntry.FindName("btnShowDescription") as Button;
                    if (elementFName != null && elementFName is Button)
                    {
                        Button btnFilename = elementFName as Button;
                        btnFilename.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the row's show-description button while the pointer is over it, but only for
        /// descriptions longer than 40 characters. This mirrors SelectedDescription_MouseLeave, so
        /// both must use the same threshold.
        /// </summary>
        private void SelectedDescription_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid grdEntry = sender as Grid;
            if (grdEntry != null && grdEntry.DataContext != null)
            {
                JunkFileProblem filename = grdEntry.DataContext as JunkFileProblem;
                if (!string.IsNullOrEmpty(filename.Description) && filename.Description.Length > 40)
                {

                    object elementFName = grdEntry.FindName("btnShowDescription") as Button;
                    if (elementFName != null && elementFName is Button)
                    {
                        Button btnFilename = elementFName as Button;
                        btnFilename.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the row's show-location button on leave when the path is longer than 44
        /// characters, which is a different threshold from the description's 40.
        /// </summary>
        private void SelectedLocation_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid grdEntry = sender as Grid;
            if (grdEntry != null && grdEntry.DataContext != null)
            {
                JunkFileProblem fileLocation = grdEntry.DataContext as JunkFileProblem;
                if (!string.IsNullOrEmpty(fileLocation.Path) && fileLocation.Path.Length > 44)
                {
                    object elementFName = grdEntry.FindName("btnShowLocation") as Button;
                    if (elementFName != null && elementFName is Button)
                    {
                        Button btnFilename = elementFName as Button;
                        btnFilename.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the show-location button on hover for paths longer than 44 characters. This pairs
        /// with SelectedLocation_MouseLeave, which uses the same test.
        /// </summary>
        private void SelectedLocation_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid grdEntry = sender as Grid;
            if (grdEntry != null && grdEntry.DataContext != null)
            {
                JunkFileProblem fileLocation = grdEntry.DataContext as JunkFileProblem;
                if (!string.IsNullOrEmpty(fileLocation.Path) && fileLocation.Path.Length > 44)
                {
                    object elementFName = grdEntry.FindName("btnShowLocation") as Button;
                    if (elementFName != null && elementFName is Button)
                    {
                        Button btnFilename = elementFName as Button;
                        btnFilename.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Sets DialogResult to true, with no check of the current selection.
        /// </summary>
        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Selects or clears every Temporary Internet Files item at once. It reads the check box
        /// state after the click, writes IsSelected on every matching item in
        /// App.JunkFilesCollection, then resets the counters. The five other category handlers
        /// follow the same steps for their own type.
        /// </summary>
        private void chbxMainInternetFiles_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSelected = chbxMainInternetFiles.IsChecked ?? false;
                
                foreach (JunkFileProblem file in App.JunkFilesCollection)
                {
                    if (file.FileType == JunkFilesType.TemporaryInternetFiles)
                        file.IsSelected = isSelected;
                }

                // When checked, the count becomes the full list size and the size is summed again
                // from the items. When unchecked, both are set straight to zero without summing.
                if (isSelected)
                {
                    selectedInternetFiles_ = tempInternetFiles.Count;
                    sizeInternetFiles = tempInternetFiles.Sum(file => file.IsSelected ? file.Size : 0);
                }
                else
                {
                    selectedInternetFiles_ = 0;
                    sizeInternetFiles = 0;
                }
                
                // Called before the totals because it reads this category's check box, which the
                // click has already changed.
                SetMainCheckBox();

                DisplayTotalSize(
                    sizeInternetFiles,
                    sizeTempFolders,
                    sizeJava,
                    sizeChrome,
                    sizeFirefox,
                    sizeOthers);

                RefreshMainSelectedColumn(
                    selectedInternetFiles_,
                    selectedFolders_,
                    selectedJava_,
                    selectedChrome_,
                    selectedFirefox_,
                    selectedOthers_);


                // The label is rebuilt after the counters so it shows the new selected count, for
                // example "8 <Items>, <SelectedItems>: 8" after checking a category of 8 items.
                txtInternetFilesItems.Text = String.Format("{0} {2}, {3}: {1}", tempInternetFiles.Count, selectedInternetFiles_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                dgTemporaryInternetFiles.ItemsSource = tempInternetFiles;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same select-all or clear-all flow as the Internet files handler, for the
        /// TemporaryFolders type.
        /// </summary>
        private void chbxMainTemporaryFolders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSelected = chbxMainTemporaryFolders.IsChecked ?? false;

                foreach (JunkFileProblem file in App.JunkFilesCollection)
                {
                    if (file.FileType == JunkFilesType.TemporaryFolders)
                        file.IsSelected = isSelected;
                }

                if (isSelected)
                {
                    selectedFolders_ = tempFolders.Count;
                    sizeTempFolders = tempFolders.Sum(file => file.IsSelected ? file.Size : 0);
                }
                else
                {
                    selectedFolders_ = 0;
                    sizeTempFolders = 0;
                }

                SetMainCheckBox();

                DisplayTotalSize(
                    sizeInternetFiles,
                    sizeTempFolders,
                    sizeJava,
                    sizeChrome,
                    sizeFirefox,
                    sizeOthers);

                RefreshMainSelectedColumn(
                    selectedInternetFiles_,
                    selectedFolders_,
                    selectedJava_,
                    selectedChrome_,
                    selectedFirefox_,
                    selectedOthers_);


                txtTempFoldersItems.Text = String.Format("{0} {2}, {3}: {1}", tempFolders.Count, selectedFolders_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                dgTemporaryFolders.ItemsSource = tempFolders;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same select-all or clear-all flow for the JavaFiles type. Here the label is updated
        /// before the totals, and either order gives the same result.
        /// </summary>
        private void chbxMainJavaFiles_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSelected = chbxMainJavaFiles.IsChecked ?? false;

                foreach (JunkFileProblem file in App.JunkFilesCollection)
                {
                    if (file.FileType == JunkFilesType.JavaFiles)
                        file.IsSelected = isSelected;
                }

                if (isSelected)
                {
                    selectedJava_ = tempJava.Count;
                    sizeJava = tempJava.Sum(file => file.IsSelected ? file.Size : 0);
                }
                else
                {
                    selectedJava_ = 0;
                    sizeJava = 0;
                }

                SetMainCheckBox();
                txtJavaItems.Text = String.Format("{0} {2}, {3}: {1}", tempJava.Count, selectedJava_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);
                DisplayTotalSize(
                    sizeInternetFiles,
                    sizeTempFolders,
                    sizeJava,
                    sizeChrome,
                    sizeFirefox,
                    sizeOthers);

                RefreshMainSelectedColumn(
                    selectedInternetFiles_,
                    selectedFolders_,
                    selectedJava_,
                    selectedChrome_,
                    selectedFirefox_,
                    selectedOthers_);

                dgJavaFiles.ItemsSource = tempJava;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same flow for the ChromeCache type, and it also stores the new state in
        /// App.chbx_chrome_cache.
        /// </summary>
        private void chbxMainChromeCache_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSelected = chbxMainChromeCache.IsChecked ?? false;
                // Stored before any items change, so the app-wide flag holds the new state even if
                // a later step throws and is logged.
                App.chbx_chrome_cache = isSelected;

                foreach (JunkFileProblem file in App.JunkFilesCollection)
                {
                    if (file.FileType == JunkFilesType.ChromeCache)
                        file.IsSelected = isSelected;
                }

                if (isSelected)
                {
                    selectedChrome_ = tempChrome.Count;
                    sizeChrome = tempChrome.Sum(file => file.IsSelected ? file.Size : 0);
                }
                else
                {
                    selectedChrome_ = 0;
                    sizeChrome = 0;
                }

                SetMainCheckBox();

                txtChromeItems.Text = String.Format("{0} {2}, {3}: {1}", tempChrome.Count, selectedChrome_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);

                RefreshMainSelectedColumn(
                    selectedInternetFiles_,
                    selectedFolders_,
                    selectedJava_,
                    selectedChrome_,
                    selectedFirefox_,
                    selectedOthers_);

                DisplayTotalSize(
                    sizeInternetFiles,
                    sizeTempFolders,
                    sizeJava,
                    sizeChrome,
                    sizeFirefox,
                    sizeOthers);

                dgChrome.ItemsSource = tempChrome;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same flow for the FirefoxCache type, and it also stores the new state in
        /// App.chbx_ff_cache.
        /// </summary>
        private void chbxMainFirefoxCache_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSelected = chbxMainFirefoxCache.IsChecked ?? false;
                App.chbx_ff_cache = isSelected;

                foreach (JunkFileProblem file in App.JunkFilesCollection)
                {
                    if (file.FileType == JunkFilesType.FirefoxCache)
                        file.IsSelected = isSelected;
                }
                if (isSelected)
                {
                    selectedFirefox_ = tempFirefox.Count;
                    sizeFirefox = tempFirefox.Sum(file => file.IsSelected ? file.Size : 0);
                }
                else
                {
                    sizeFirefox = 0;
                    selectedFirefox_ = 0;
                }

                SetMainCheckBox();

                txtFirefoxItems.Text = String.Format("{0} {2}, {3}: {1}", tempFirefox.Count, selectedFirefox_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);

                RefreshMainSelectedColumn(
                    selectedInternetFiles_,
                    selectedFolders_,
                    selectedJava_,
                    selectedChrome_,
                    selectedFirefox_,
                    selectedOthers_);

                DisplayTotalSize(
                    sizeInternetFiles,
                    sizeTempFolders,
                    sizeJava,
                    sizeChrome,
                    sizeFirefox,
                    sizeOthers);

                dgFirefox.ItemsSource = tempFirefox;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Same select-all or clear-all flow for items of the Other type.
        /// </summary>
        private void chbxMainOthers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isSelected = chbxMainOthers.IsChecked ?? false;

                foreach (JunkFileProblem file in App.JunkFilesCollection)
                {
                    if (file.FileType == JunkFilesType.Other)
                        file.IsSelected = isSelected;
                }

                if (isSelected)
                {
                    selectedOthers_ = tempOthers.Count;
                    sizeOthers = tempOthers.Sum(file => file.IsSelected ? file.Size : 0);
                }
                else
                {
                    selectedOthers_ = 0;
                    sizeOthers = 0;
                }
                SetMainCheckBox();

                DisplayTotalSize(
                    sizeInternetFiles,
                    sizeTempFolders,
                    sizeJava,
                    sizeChrome,
                    sizeFirefox,
                    sizeOthers);

                
                txtOthersItems.Text = String.Format("{0} {2}, {3}: {1}", tempOthers.Count, selectedOthers_, PCSpeedUp.Resources.StringLangs.Items, PCSpeedUp.Resources.StringLangs.SelectedItems);

                RefreshMainSelectedColumn(
                    selectedInternetFiles_,
                    selectedFolders_,
                    selectedJava_,
                    selectedChrome_,
                    selectedFirefox_,
                    selectedOthers_);
                
                dgOthers.ItemsSource = tempOthers;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Adds the six category sizes, divides by 1024 and shows the result with two decimals and
        /// an MB label. For example, 1536 gives "~1.50 MB". A sum of zero or less shows "0 MB" with
        /// no tilde.
        /// </summary>
        private void DisplayTotalSize(double internetFiles, double tempFolders, double java, double chrome, double firefox, double other)
        {
            try
            {
                double size = internetFiles + tempFolders + java + chrome + firefox + other;
                if (size > 0)
                {
                    txtTotalSize.Text = String.Format("~{0:0.00} MB", size / 1024);
                }
                else
                {
                    txtTotalSize.Text = "0 MB";
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Gives the same display as DisplayTotalSize, but sums Size over the selected items of the
        /// whole collection instead of using the six size fields. Only the constructor calls it.
        /// </summary>
        private void CalculateSizeFiles()
        {
            try
            {
                double Total = App.JunkFilesCollection.Sum(file => file.IsSelected ? file.Size : 0);
                if (Total > 0)
                {
                    txtTotalSize.Text = String.Format("~{0:0.00} MB", Total / 1024);
                }
                else
                {
                    txtTotalSize.Text = String.Format("{0} MB", 0);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Makes the expanders behave like an accordion. When one expands, every other Expander in
        /// stcMainPanel whose Tag text differs is collapsed, while expanders with the same Tag are
        /// left as they are. A null Tag on either expander throws, and the exception is logged.
        /// </summary>
        private void exp_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                Expander exp = sender as Expander;
                // Guards against the event arriving before stcMainPanel is set, in which case
                // nothing is collapsed.
                if (stcMainPanel != null)
                {
                    foreach (UIElement child in stcMainPanel.Children)
                    {
                        if (child is Expander)
                        {
                            Expander childExp = child as Expander;
                            if (childExp.Tag.ToString() != exp.Tag.ToString())
                            {
                                childExp.IsExpanded = false;
                            }
                        }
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
