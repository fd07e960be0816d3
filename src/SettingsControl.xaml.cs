using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp
{
    /// <summary>
    /// The settings section of the main window: the language, showing the window at Windows start
    /// and measuring the boot time.
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        /// <summary>
        /// The languages the program's screens are laid out for.
        /// </summary>
        private static readonly string[] Languages = { "da", "de", "en", "es", "fi", "fr", "hu", "it", "nb", "nl", "pl", "pt", "ro", "ru", "sk", "sl", "sv" };

        public SettingsControl()
        {
            InitializeComponent();
            cbxLanguage.ItemsSource = Languages.Select(lang => new CultureInfo(lang)).ToList();
        }

        /// <summary>
        /// Makes lang the culture of the UI thread and of the resource classes, and App.Language.
        /// An unknown name throws CultureNotFoundException to the caller and changes nothing.
        /// </summary>
        public void SetNewCulture(string lang)
        {
            CultureInfo culture = new CultureInfo(lang);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            StringLangs.Culture = culture;
            MessagesLangs.Culture = culture;
            Strings.Culture = culture;
            App.Language = lang;
        }

        private void SettingsControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                cbxLanguage.SelectedItem = cbxLanguage.Items.Cast<CultureInfo>().FirstOrDefault(culture => culture.Name == App.Language);
                chbxShowOnStartup.IsChecked = ProgramSettings.IsLaunchingAtStart();
                chbxMeasureBootTime.IsChecked = ProgramSettings.IsMeasuringBoottime();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        private void cbxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                CultureInfo culture = cbxLanguage.SelectedItem as CultureInfo;
                if (culture != null && culture.Name != App.Language)
                {
                    SetNewCulture(culture.Name);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        private void chbxShowOnStartup_Click(object sender, RoutedEventArgs e)
        {
            ProgramSettings.AddRemoveStartupKey(chbxShowOnStartup.IsChecked == true);
        }

        private void chbxMeasureBootTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DB.SetSettingValue("MeasureBoottime", (chbxMeasureBootTime.IsChecked == true).ToString());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }
    }
}
