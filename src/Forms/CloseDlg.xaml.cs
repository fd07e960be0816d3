/*
 * Confirmation dialog shown before the application exits. Yes logs the close, runs a pending
 * update through the service proxy when one is ready, and then closes the main window whatever the
 * update outcome. Buy sets a positive dialog result and opens the buy page. Escape sets a negative
 * result, and right-clicks are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using System.IO;
using PCSpeedUp.Resources;
using PCSpeedUp.Misc;

namespace PCSpeedUp.Forms
{
    public partial class CloseDlg : ChildWindow
    {
        /// <summary>
        /// CloseDlg ctor
        /// </summary>
        public CloseDlg()
        {
            InitializeComponent();
            // Yes gets keyboard focus as soon as the dialog is built.
            this.YesBtn.Focus();
        }

        /// <summary>
        /// Buy Button click handler - opens buy page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Utils.openBuyPage(); 
        }

        /// <summary>
        /// Yes Button click handler - closes the application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            Utils.CallUserlog(new Utils.UserlogData("applicationClosed", ""));

            if (App.IsUpdateReady)
            {
                try
                {
                    byte[] returnVal = null;
                    string appPath = System.IO.Path.Combine(App.MyDocsPath, "PCSU_Update.exe");
                    // The service is asked to run "Update" with the installer path in the
                    // documents folder and the current UI two-letter language code; a false return
                    // is turned into an exception for the catch below.
                    if (!PCSpeedUpSvcProxy.Instance.Execute("Update", out returnVal, appPath, System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName))
                    {
                        throw new Exception("ERROR: Update: Execute()");
                    }

                    // The first four bytes of the reply are read as an int, where 1 means success
                    // and any other value is only logged.
                    int retCode = BitConverter.ToInt32(returnVal, 0);

                    if (retCode != 1)
                    {
                        Logger.Instance.LogMessage("Update failed", PCSpeedUp.Misc.Logger.MessageType.Error);
                    }
                }
                catch (Exception ex)
                {
                    // A failed Execute, a null or short reply, or any other error is logged and
                    // reported, and closing still goes ahead.
                    Logger.Instance.LogAndReportException(ex);
                }
            }

            Application.Current.MainWindow.Close();
        }

        private void ChildWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                this.DialogResult = false;
            }
        }

        private void ChildWindow_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-click handled stops it from travelling further up the element
            // tree.
            e.Handled = true;
        }
    }
}
