/*
 * Shows the results of a system repair run as three grids, one for each problem category, each
 * with a summary of how many problems were fixed, ignored or failed. The constructor keeps the
 * shared problem collection, and SetNetwork, SetRegistry and SetPower each filter it by a category
 * string, bind the result to a grid and write counts computed from the localized status strings.
 * The three expanders act as an accordion: expanding one collapses the others. OK closes the
 * dialog with a positive result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp
{
    /// <summary>
    /// Fix System
    /// </summary>
    public partial class FixSystemNetwork : ChildWindow
    {
        /// <summary>
        /// Copies filtered from SystemNetworkCollection when the window is built; later changes to
        /// the source collection do not reach them.
        /// </summary>
        List<RegistryProblem> NetworkProblems;
        List<RegistryProblem> RegistryProblems;
        List<RegistryProblem> PowerSettingsProblems;
        ObservableCollection<RegistryProblem> SystemNetworkCollection;

        /// <summary>
        /// Everything is computed once here, so itemsSource must already hold final Status values
        /// when the window is created.
        /// </summary>
        public FixSystemNetwork(ObservableCollection<RegistryProblem> itemsSource)
        {
            InitializeComponent();
            SystemNetworkCollection = itemsSource;
            SetNetwork();
            SetRegistry();
            SetPower();
        }

        private void SetPower()
        {
            try
            {
                // ToList takes a snapshot. Items whose Category is not "POWER", "SYSTEM" or
                // "NETWORK" appear in no grid.
                PowerSettingsProblems = SystemNetworkCollection.Where(problem => problem.Category == "POWER").ToList();

                dgPowerSaver.ItemsSource = PowerSettingsProblems;

                if (PowerSettingsProblems.Count == 0)
                {
                    // Opacity 0 hides an empty grid but keeps its space in the layout.
                    dgPowerSaver.Opacity = 0;
                }
                // Statuses are matched against the localized StringLangs texts. Any other status
                // is left out of all three counts, so their sum can be less than Count.
                int ignored_count = PowerSettingsProblems.Count(problem => problem.Status == StringLangs.Ignored);
                int repaired_count = PowerSettingsProblems.Count(problem => problem.Status == StringLangs.Fixed);
                int failed_count = PowerSettingsProblems.Count(problem => problem.Status == StringLangs.Failed);

                // For example, 2 fixed, 1 ignored and 0 failed gives "Fixed: 2   Ignored: 1
                // Failed: 0", using the localized labels.
                txtPowerFix.Text = String.Format("{0}: {1}   {2}: {3}   {4}: {5}", StringLangs.Fixed, repaired_count, StringLangs.Ignored, ignored_count, StringLangs.Failed, failed_count);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        private void SetRegistry()
        {
            try
            {
                // Same steps as SetPower, for the "SYSTEM" category.
                RegistryProblems = SystemNetworkCollection.Where(problem => problem.Category == "SYSTEM").ToList();

                dgRegistry.ItemsSource = RegistryProblems;

                if (RegistryProblems.Count == 0)
                {
                    dgRegistry.Opacity = 0;
                }
                int ignored_count = RegistryProblems.Count(problem => problem.Status == StringLangs.Ignored);
                int repaired_count = RegistryProblems.Count(problem => problem.Status == StringLangs.Fixed);
                int failed_count = RegistryProblems.Count(problem => problem.Status == StringLangs.Failed);

                txtRegistryFix.Text = String.Format("{0}: {1}   {2}: {3}   {4}: {5}", StringLangs.Fixed, repaired_count, StringLangs.Ignored, ignored_count, StringLangs.Failed, failed_count);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        private void SetNetwork()
        {
            try
            {
                // Same steps as SetPower, for the "NETWORK" category.
                NetworkProblems = SystemNetworkCollection.Where(problem => problem.Category == "NETWORK").ToList();

                dgNetwork.ItemsSource = NetworkProblems;

                if (NetworkProblems.Count == 0)
                {
                    dgNetwork.Opacity = 0;
                }
                int ignored_count = NetworkProblems.Count(problem => problem.Status == StringLangs.Ignored);
                int repaired_count = NetworkProblems.Count(problem => problem.Status == StringLangs.Fixed);
                int failed_count = NetworkProblems.Count(problem => problem.Status == StringLangs.Failed);

                txtNetwork.Text = String.Format("{0}: {1}   {2}: {3}   {4}: {5}", StringLangs.Fixed, repaired_count, StringLangs.Ignored, ignored_count, StringLangs.Failed, failed_count);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns acceptance to the caller through DialogResult.
            DialogResult = true;
        }

        private void exp_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                Expander currentlyExpanded = sender as Expander;

                // Guards against the event arriving before stcPanelExpand has been assigned.
                if (stcPanelExpand != null)
                {
                    foreach (UIElement child in stcPanelExpand.Children)
                    {
                        if (child is Expander)
                        {
                            Expander expander = child as Expander;
                            // Expanders are matched by the string form of their Tag, so each one
                            // needs a Tag; a null Tag throws, and the exception is only logged.
                            // Expanders whose Tag text equals the current one stay open. Setting
                            // IsExpanded to false raises Collapsed, not Expanded, so this handler
                            // does not run again.
                            if (expander.Tag.ToString() != currentlyExpanded.Tag.ToString())
                            {
                                expander.IsExpanded = false;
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
