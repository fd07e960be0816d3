/*
 * A dialog that splits the shared App.SystemNetworkCollection into three groups by exact Category
 * string ("NETWORK", "SYSTEM", "POWER") and shows each group in its own grid under an expander.
 * The constructor calls one loader per group, which binds the grid, counts the items already
 * selected, writes the expander header and sets up the group checkbox. A group checkbox click sets
 * IsSelected on every item of that group, while the per-row handlers recount the group from the
 * items' IsSelected flags. Both kinds of handler then pass all three counts to SelectMainPageBox,
 * which updates the summary controls on the main window. Expanding one expander collapses the
 * others whose Tag differs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace PCSpeedUp
{
    public partial class SystemNetwork : ChildWindow
    {
        /// <summary>
        /// Owner window whose chbxSystemNetwork and btnSystemNetworkSelected are updated by
        /// SelectMainPageBox.
        /// </summary>
        MainWindow mainWindow;
        /// <summary>
        /// Per-group selected counts; every call to SelectMainPageBox receives all three, so each
        /// handler must refresh its own count before calling it. A group with no items keeps its
        /// count at 0 because its loader never assigns it.
        /// </summary>
        int selectedPowerItems = 0;
        int selectedNetworkItems = 0;
        int selectedRegistryItems = 0;

        /// <summary>
        /// Each list holds only the items of one category; items in the shared collection with any
        /// other category appear in no grid.
        /// </summary>
        List<RegistryProblem> NetworkProblems { get; set; }
        List<RegistryProblem> RegistryProblems { get; set; }
        List<RegistryProblem> PowerSettingsProblems { get; set; }

        public SystemNetwork(MainWindow parent)
        {
            this.InitializeComponent();
            mainWindow = parent;
            // Empty lists are assigned first so the click handlers never see a null list, even if
            // a loader throws before replacing it.
            NetworkProblems = new List<RegistryProblem>();
            RegistryProblems = new List<RegistryProblem>();
            PowerSettingsProblems = new List<RegistryProblem>();

            // The loaders compute the initial counts but do not call SelectMainPageBox, so the
            // main window summary is only updated once a checkbox is clicked.
            LoadNetworkSettingsData();
            LoadRegistryProblemData();
            LoadPowerSettingsData();
        }

        private void LoadNetworkSettingsData()
        {
            try
            {
                // The category match is exact and case-sensitive.
                NetworkProblems = App.SystemNetworkCollection.Where(problem => problem.Category == "NETWORK").ToList();

                // For an empty group the grid and checkbox are collapsed, no Click handler is
                // attached, and the header and count are left untouched.
                if (NetworkProblems.Count > 0)
                {
                    GridNetwork.ItemsSource = NetworkProblems;
                    this.selectedNetworkItems = NetworkProblems.Where(problem => problem.IsSelected).Count();

                    // Arguments are used out of order: {2} group title, {0} total, {3} items word,
                    // {4} selected label, {1} selected count. For example, 5 items with 2 selected
                    // reads "<title> - 5 <items>, <selected>: 2".
                    expNetwork.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                    NetworkProblems.Count, selectedNetworkItems,
                                                    PCSpeedUp.Resources.StringLangs.NetworkSettings,
                                                    PCSpeedUp.Resources.StringLangs.Items,
                                                    PCSpeedUp.Resources.StringLangs.SelectedItems);
                    chbxNetwork.Tag = "NETWORK";
                    // The group box shows checked when at least one item is selected, not only
                    // when all of them are.
                    chbxNetwork.IsChecked = selectedNetworkItems > 0;
                    // The handler is attached here rather than beforehand, so it is wired only
                    // when the group has items.
                    chbxNetwork.Click += new RoutedEventHandler(chbxNetwork_Click);
                }
                else
                {
                    GridNetwork.Visibility = Visibility.Collapsed;
                    chbxNetwork.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        private void chbxNetwork_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool; comparing with true treats an indeterminate (null)
                // state as unchecked, which clears every item.
                bool isChecked = chbxNetwork.IsChecked == true;
                foreach (RegistryProblem problem in NetworkProblems)
                {
                    problem.IsSelected = isChecked;
                }

                GridNetwork.ItemsSource = NetworkProblems;
                // The count is set directly to the full size or 0, with no recount, since every
                // item has just been given the same value.
                selectedNetworkItems = isChecked ? NetworkProblems.Count : 0;
                // The other two counts are passed unchanged so that the main window total still
                // covers every group.
                SelectMainPageBox(selectedNetworkItems, selectedRegistryItems, selectedPowerItems);

                // The header recounts through Where and produces the same number as
                // selectedNetworkItems.
                expNetwork.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                NetworkProblems.Count,
                                                NetworkProblems.Where(problem => problem.IsSelected).Count(),
                                                PCSpeedUp.Resources.StringLangs.NetworkSettings,
                                                PCSpeedUp.Resources.StringLangs.Items,
                                                PCSpeedUp.Resources.StringLangs.SelectedItems);
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        private void LoadRegistryProblemData()
        {
            try
            {
                // The "SYSTEM" category fills the registry grid; SelectMainPageBox receives this
                // count as selectedSystem.
                RegistryProblems = App.SystemNetworkCollection.Where(problem => problem.Category == "SYSTEM").ToList();

                if (RegistryProblems.Count > 0)
                {
                    GridRegistry.ItemsSource = RegistryProblems;
                    this.selectedRegistryItems = RegistryProblems.Where(problem => problem.IsSelected).Count();

                    expRegistry.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                    RegistryProblems.Count, selectedRegistryItems,
                                                    PCSpeedUp.Resources.StringLangs.RegistryProblems,
                                                    PCSpeedUp.Resources.StringLangs.Items,
                                                    PCSpeedUp.Resources.StringLangs.SelectedItems);
                    chbxRegistry.Tag = "SYSTEM";
                    // The same rule applies as for the network group: checked when any item in the
                    // group is selected.
                    chbxRegistry.IsChecked = selectedRegistryItems > 0;
                    chbxRegistry.Click += new RoutedEventHandler(chbxRegistry_Click);
                }
                else
                {
                    GridRegistry.Visibility = Visibility.Collapsed;
                    chbxRegistry.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        private void chbxRegistry_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null IsChecked clears every item in the registry group, as in the network
                // handler.
                bool isChecked = chbxRegistry.IsChecked == true;
                foreach (RegistryProblem problem in RegistryProblems)
                {
                    problem.IsSelected = isChecked;
                }

                GridRegistry.ItemsSource = RegistryProblems;
                // The count becomes either RegistryProblems.Count or 0, matching the value just
                // written to every item.
                selectedRegistryItems = isChecked ? RegistryProblems.Count : 0;
                SelectMainPageBox(selectedNetworkItems, selectedRegistryItems, selectedPowerItems);

                expRegistry.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                RegistryProblems.Count,
                                                RegistryProblems.Where(problem => problem.IsSelected).Count(),
                                                PCSpeedUp.Resources.StringLangs.RegistryProblems,
                                                PCSpeedUp.Resources.StringLangs.Items,
                                                PCSpeedUp.Resources.StringLangs.SelectedItems);
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        private void LoadPowerSettingsData()
        {
            try
            {
                // Items whose Category is "POWER" make up the power-saver grid.
                PowerSettingsProblems = App.SystemNetworkCollection.Where(problem => problem.Category == "POWER").ToList();

                if (PowerSettingsProblems.Count > 0)
                {
                    GridPowerSaver.ItemsSource = PowerSettingsProblems;
                    this.selectedPowerItems = PowerSettingsProblems.Where(problem => problem.IsSelected).Count();

                    expPower.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                    PowerSettingsProblems.Count, selectedPowerItems,
                                                    PCSpeedUp.Resources.StringLangs.PowerSettings,
                                                    PCSpeedUp.Resources.StringLangs.Items,
                                                    PCSpeedUp.Resources.StringLangs.SelectedItems);
                    chbxPowerSaver.Tag = "POWER";
                    // The group box is checked when at least one power item is selected.
                    chbxPowerSaver.IsChecked = selectedPowerItems > 0;
                    chbxPowerSaver.Click += new RoutedEventHandler(chbxPowerSaver_Click);
                }
                else
                {
                    GridPowerSaver.Visibility = Visibility.Collapsed;
                    chbxPowerSaver.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        private void chbxPowerSaver_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null IsChecked counts as unchecked here too, so every power item is cleared.
                bool isChecked = chbxPowerSaver.IsChecked == true;
                foreach (RegistryProblem problem in PowerSettingsProblems)
                {
                    problem.IsSelected = isChecked;
                }

                GridPowerSaver.ItemsSource = PowerSettingsProblems;
                // The count is either the full group size or 0, matching the state just set on
                // each item.
                selectedPowerItems = isChecked ? PowerSettingsProblems.Count : 0;
                SelectMainPageBox(selectedNetworkItems, selectedRegistryItems, selectedPowerItems);

                expPower.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                PowerSettingsProblems.Count,
                                                PowerSettingsProblems.Where(problem => problem.IsSelected).Count(),
                                                PCSpeedUp.Resources.StringLangs.PowerSettings,
                                                PCSpeedUp.Resources.StringLangs.Items,
                                                PCSpeedUp.Resources.StringLangs.SelectedItems);
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        /// <summary>
        /// The group is recounted from the IsSelected flags instead of being incremented, so the
        /// count stays correct however many rows changed. For example, 3 of 5 selected leaves the
        /// group box checked and the header showing 3.
        /// </summary>
        private void chbxSubNetwork_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.selectedNetworkItems = NetworkProblems.Where(problem => problem.IsSelected).Count();
                // Unchecking the last selected row clears the group box; checking any one row sets
                // it.
                chbxNetwork.IsChecked = (selectedNetworkItems > 0);

                SelectMainPageBox(selectedNetworkItems, selectedRegistryItems, selectedPowerItems);

                expNetwork.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                NetworkProblems.Count, selectedNetworkItems,
                                                PCSpeedUp.Resources.StringLangs.NetworkSettings,
                                                PCSpeedUp.Resources.StringLangs.Items,
                                                PCSpeedUp.Resources.StringLangs.SelectedItems);
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        /// <summary>
        /// This handler works like chbxSubNetwork_Click, applied to the "SYSTEM" items.
        /// </summary>
        private void chbxSubRegistry_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.selectedRegistryItems = RegistryProblems.Where(problem => problem.IsSelected).Count();
                chbxRegistry.IsChecked = (selectedRegistryItems > 0);

                SelectMainPageBox(selectedNetworkItems, selectedRegistryItems, selectedPowerItems);

                expRegistry.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                            RegistryProblems.Count,
                                                            selectedRegistryItems,
                                                            PCSpeedUp.Resources.StringLangs.RegistryProblems,
                                                            PCSpeedUp.Resources.StringLangs.Items,
                                                            PCSpeedUp.Resources.StringLangs.SelectedItems);
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        /// <summary>
        /// This handler works like chbxSubNetwork_Click, applied to the "POWER" items.
        /// </summary>
        private void chbxSubPowerSaver_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.selectedPowerItems = PowerSettingsProblems.Where(problem => problem.IsSelected).Count();

                chbxPowerSaver.IsChecked = (selectedPowerItems > 0);

                SelectMainPageBox(selectedNetworkItems, selectedRegistryItems, selectedPowerItems);

                expPower.Header = String.Format("{2} - {0} {3}, {4}: {1}",
                                                PowerSettingsProblems.Count, selectedPowerItems,
                                                PCSpeedUp.Resources.StringLangs.PowerSettings,
                                                PCSpeedUp.Resources.StringLangs.Items,
                                                PCSpeedUp.Resources.StringLangs.SelectedItems);
            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

        /// <summary>
        /// Adds up the three group counts and updates the main window's summary.
        /// </summary>
        private void SelectMainPageBox(int selectedNetwork, int selectedSystem, int selectedPower)
        {
            try
            {
                // For example, 2 network, 0 system and 3 power items give itemCount 5.
                int itemCount = selectedNetwork + selectedSystem + selectedPower;

                this.mainWindow.chbxSystemNetwork.IsChecked = (itemCount > 0);

                // The all-selected label needs the sum to equal the size of the whole shared
                // collection and to be nonzero. Items with any other category count toward that
                // size but never toward the sum. With 10 items all selected the label reads all
                // selected; with 9 it reads the btnSelected text with 9.
                if (itemCount == App.SystemNetworkCollection.Count && itemCount > 0)
                {
                    this.mainWindow.btnSystemNetworkSelected.Content = PCSpeedUp.Resources.StringLangs.AllSelected;
                }
                else
                {
                    // The {PROBLEMS} placeholder in the localized string is replaced with the
                    // count, which can be 0.
                    this.mainWindow.btnSystemNetworkSelected.Content = PCSpeedUp.Resources.StringLangs.btnSelected.Replace("{PROBLEMS}", itemCount.ToString());
                }
            }
            catch (Exception ex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(ex);
            }

        }
        /// <summary>
        /// Selections have already been written to the items as the boxes were clicked, so the
        /// dialog result only reports which button closed the window.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// The details button is hidden on leave when KeyName is longer than 40 characters, but
        /// shown on enter only when it is longer than 45. A key of 41 to 45 characters is therefore
        /// hidden but never shown.
        /// </summary>
        private void SelectedDetails_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null && grid.DataContext != null)
            {
                RegistryProblem detailsRegistry = grid.DataContext as RegistryProblem;
                if (!string.IsNullOrEmpty(detailsRegistry.KeyName) && detailsRegistry.KeyName.Length > 40)
                {
                    // FindName looks up btnShowDetails in the name scope of the row grid; if no
                    // Button is found, nothing changes.
                    object obj = grid.FindName("btnShowDetails");
                    if (obj != null && obj is Button)
                    {
                        Button btnRPDetails = obj as Button;
                        btnRPDetails.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// The details button is shown only for rows whose KeyName is longer than 45 characters.
        /// </summary>
        private void SelectedDetails_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null && grid.DataContext != null)
            {
                RegistryProblem detailsRegistry = grid.DataContext as RegistryProblem;
                if (!string.IsNullOrEmpty(detailsRegistry.KeyName) && detailsRegistry.KeyName.Length > 45)
                {
                    object obj = grid.FindName("btnShowDetails");
                    if (obj != null && obj is Button)
                    {
                        Button btnRPDetails = obj as Button;
                        btnRPDetails.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// The button's Tag text is passed to a new DetailsInfo window, which is shown with Show;
        /// an empty Tag opens nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            if (!string.IsNullOrEmpty(button.Tag.ToString()))
            {
                DetailsInfo detailsInfo = new DetailsInfo(button.Tag.ToString());
                detailsInfo.Show();
            }

        }

        /// <summary>
        /// Expanders act as an accordion: every expander in stcPanelExpand whose Tag text differs
        /// from the sender's is collapsed. Expanders that share a Tag value do not collapse each
        /// other.
        /// </summary>
        private void exp_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                Expander expander = sender as Expander;

                // If stcPanelExpand is null the loop is skipped and no expander is collapsed.
                if (this.stcPanelExpand != null)
                {
                    foreach (UIElement element in this.stcPanelExpand.Children)
                    {
                        if (element is Expander)
                        {
                            Expander selectedExpander = element as Expander;
                            if (selectedExpander.Tag.ToString() != expander.Tag.ToString())
                                selectedExpander.IsExpanded = false;
                        }
                    }
                }

            }
            catch (Exception logex)
            {
                PCSpeedUp.Misc.Logger.Instance.LogAndReportException(logex);
            }
        }

    }
}
