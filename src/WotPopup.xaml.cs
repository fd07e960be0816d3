using System.Windows;
using System.Windows.Controls;

namespace PCSpeedUp
{
    /// <summary>
    /// Offers the speed test's 30-day trial. SpeedTestControl reads DialogResult when it closes:
    /// true starts the trial.
    /// </summary>
    public partial class WotPopup : ChildWindow
    {
        public WotPopup()
        {
            InitializeComponent();
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
