/*
 * A user control that marks right mouse button presses as handled.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PCSpeedUp
{
    public partial class LogoControl : UserControl
    {
        public LogoControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        private void UserControl_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling to parent elements.
            e.Handled = true;
        }
    }
}
