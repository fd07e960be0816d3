/*
 * Fills an About panel with the app version and two website links, then picks which license texts
 * and which renewal link to show. The constructor sets the fixed text and link targets and then
 * calls GetLicenseInfo. That method reads the "WOTTrial" and "ExpirationDate" settings through DB
 * and, together with App.IsRegistered, shows or hides the license header, expiration,
 * product-updates and renewal blocks. Messages come from StringLangs templates with a date put in
 * place of a placeholder. Exceptions in either method go to Logger and are not passed on to the
 * caller.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp
{
    public partial class AboutControl : UserControl
    {
        public AboutControl()
        {
            // This catch covers InitializeComponent and the Uri constructors. If
            // App.MainWebsiteURL is not an absolute URI, the constructor throws
            // UriFormatException, GetLicenseInfo is skipped, and the license blocks keep their
            // XAML defaults.
            try
            {
                InitializeComponent();

                //version:
                txtbVersionAbout.Text = App.Version;

                // Content is the link text the user sees, while NavigateUri is where the link
                // goes; both are built from the same base URL so they match.
                hbWebsite.Content = App.MainWebsiteURL;
                hbWebsiteSupport.Content = App.MainWebsiteURL + "/support.aspx";

                hbWebsite.NavigateUri = new Uri(App.MainWebsiteURL, UriKind.Absolute);
                hbWebsiteSupport.NavigateUri = new Uri(App.MainWebsiteURL + "/support.aspx", UriKind.Absolute);

                // Runs last because it writes to controls that InitializeComponent creates.
                GetLicenseInfo();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Public, so it can be called again to refresh the panel. Checks run in a fixed order: the
        /// trial, then whether ExpirationDate exists, then whether it parses, and each branch sets
        /// its own visibility.
        /// </summary>
        public void GetLicenseInfo()
        {
            try
            {
                // Any value other than DateTime.MinValue counts as a stored trial. The shown
                // expiry is 30 days after it, so a value stored 10 days ago displays a date 20
                // days ahead.
                DateTime WOTTRIAL = DB.GetSettingValueAsDateTime("WOTTrial");

                // Applies only to unregistered installs. The return skips ExpirationDate entirely,
                // so a trial takes priority over any stored expiration date.
                if (!App.IsRegistered && WOTTRIAL != DateTime.MinValue)
                {
                    txtLicenseHeader.Visibility = System.Windows.Visibility.Visible;
                    txtExpDate.Visibility = System.Windows.Visibility.Visible;
                    txtExpirationDateInfo.Text = StringLangs.WOTTrialExpiration.Replace("{date}", WOTTRIAL.AddDays(30).ToShortDateString());

                    rtxtBox.Visibility = System.Windows.Visibility.Collapsed;
                    txtProductUpdates.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }

                // A null result goes to the outer else-if chain. An empty or unparseable string
                // goes to the inner else. Both end in the same display: bonus-pack text and
                // lifetime updates when registered, and all license blocks hidden otherwise.
                string date = DB.GetSettingValue("ExpirationDate");

                if (date != null)
                {
                    txtLicenseHeader.Visibility = System.Windows.Visibility.Visible;

                    DateTime d;

                    // The format must match exactly under the invariant culture, so a value
                    // without seconds or with other separators fails to parse. It is then treated
                    // like a missing date.
                    if (date != "" && DateTime.TryParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                    {

                        if (App.IsRegistered)
                        {
                            // Compared against local DateTime.Now, and a date equal to now already
                            // counts as expired. This branch also stores LicenseExpired as "True".
                            if (d <= DateTime.Now)
                            {
                                txtProductUpdates.Visibility = System.Windows.Visibility.Collapsed;

                                rtxtBox.Visibility = System.Windows.Visibility.Visible;
                                txtExpDate.Visibility = System.Windows.Visibility.Visible;
                                txtExpirationDateInfo.Visibility = System.Windows.Visibility.Collapsed;
                                
                                txtProductInfo.Text = StringLangs.ExpiredLicenseInfo.Replace("{date}", d.ToShortDateString());

                                // The malware and inactiveav flags are added only when their
                                // setting is exactly "True" (case-sensitive). registered=yes is
                                // always added here because this branch runs only when
                                // App.IsRegistered is true.
                                hbSupport.Content = App.MainWebsiteURL + "/buy.aspx";

                                //add uniqueid to the hyperlink URL
                                hbSupport.NavigateUri = new System.Uri(
                                    App.MainWebsiteURL + "/buy.aspx" +
                                    "?uniqueID=" + App.UniqueID +
                                    "&requestID=" + Utils.GetRequestID() +
                                    "&version=" + App.Version +
                                    (DB.GetSettingValue("Malware") == "True" ? "&malware=yes" : "") +
                                    (App.IsRegistered ? "&registered=yes" : "") +
                                    (DB.GetSettingValue("InactiveAV") == "True" ? "&inactiveav=yes" : ""),
                                    UriKind.Absolute);

                                // if license expired
                                DB.SetSettingValue("LicenseExpired", "True");
                            }
                            else
                            {
                                // Registered and still valid. The free-updates text replaces
                                // "{0}", not the "{date}" placeholder the other templates use.
                                txtExpDate.Visibility = System.Windows.Visibility.Visible;
                                txtExpirationDateInfo.Text = StringLangs.DateLicenseText;

                                txtProductUpdates.Visibility = System.Windows.Visibility.Visible;
                                txtProductUpdatesInfo.Text = StringLangs.FreeUpdatesText.Replace("{0}", d.ToShortDateString());

                                rtxtBox.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // Unregistered with a parsed date shows the expired layout whether or
                            // not the date has passed. Its link never carries registered=yes, and
                            // LicenseExpired is not written.
                            rtxtBox.Visibility = System.Windows.Visibility.Visible;
                            txtExpDate.Visibility = System.Windows.Visibility.Visible;
                            txtExpirationDateInfo.Visibility = System.Windows.Visibility.Collapsed;

                            txtProductUpdates.Visibility = System.Windows.Visibility.Collapsed;
                            txtProductInfo.Text = StringLangs.ExpiredLicenseInfo.Replace("{date}", d.ToShortDateString());

                            hbSupport.Content = App.MainWebsiteURL + "/buy.aspx";

                            //add uniqueid to the hyperlink URL
                            hbSupport.NavigateUri = new System.Uri(
                                App.MainWebsiteURL + "/buy.aspx" +
                                "?uniqueID=" + App.UniqueID +
                                "&requestID=" + Utils.GetRequestID() +
                                "&version=" + App.Version +
                                (DB.GetSettingValue("Malware") == "True" ? "&malware=yes" : "") +
                                (App.IsRegistered ? "&registered=yes" : "") +
                                (DB.GetSettingValue("InactiveAV") == "True" ? "&inactiveav=yes" : ""),
                                UriKind.Absolute);
                        }
                    }
                    else
                    {
                        // A date is present but empty or unparseable; registered installs get the
                        // same lifetime-updates display as when there is no date.
                        if (App.IsRegistered)
                        {
                            txtLicenseHeader.Visibility = System.Windows.Visibility.Visible;
                            txtExpDate.Visibility = System.Windows.Visibility.Visible;
                            txtExpirationDateInfo.Text = StringLangs.BonusPackText;

                            txtProductUpdates.Visibility = System.Windows.Visibility.Visible;
                            txtProductUpdatesInfo.Text = StringLangs.FreeLifetimeProductUpdates;

                            rtxtBox.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            txtLicenseHeader.Visibility = System.Windows.Visibility.Collapsed;
                            txtExpDate.Visibility = System.Windows.Visibility.Collapsed;
                            txtProductUpdates.Visibility = System.Windows.Visibility.Collapsed;
                            rtxtBox.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
                else if(App.IsRegistered)
                {
                    txtLicenseHeader.Visibility = System.Windows.Visibility.Visible;
                    txtExpDate.Visibility = System.Windows.Visibility.Visible;
                    txtExpirationDateInfo.Text = StringLangs.BonusPackText;

                    txtProductUpdates.Visibility = System.Windows.Visibility.Visible;
                    txtProductUpdatesInfo.Text = StringLangs.FreeLifetimeProductUpdates;

                    rtxtBox.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    // Not registered and no stored date, so the whole license area stays hidden.
                    txtLicenseHeader.Visibility = System.Windows.Visibility.Collapsed;
                    txtExpDate.Visibility = System.Windows.Visibility.Collapsed;
                    txtProductUpdates.Visibility = System.Windows.Visibility.Collapsed;
                    rtxtBox.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // After logging, all four license blocks are hidden, so the panel falls back to
                // showing no license information.
                Logger.Instance.LogAndReportException(ex);

                txtLicenseHeader.Visibility = System.Windows.Visibility.Collapsed;
                txtExpDate.Visibility = System.Windows.Visibility.Collapsed;
                txtProductUpdates.Visibility = System.Windows.Visibility.Collapsed;
                rtxtBox.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
