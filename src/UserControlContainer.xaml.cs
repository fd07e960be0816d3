/*
 * Hosts one user control at a time in LayoutRoot, which callers swap through SwitchControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCSpeedUp
{
    public partial class UserControlContainer : UserControl
    {
        public UserControlContainer()
        {
            InitializeComponent();
        }

        public void SwitchControl(UserControl newControl)
        {
            // A null argument is ignored, so the current child stays shown.
            if (null != newControl)
            {
                // Clearing first makes the new control replace the old one rather than sit beside
                // it.
                LayoutRoot.Children.Clear();
                LayoutRoot.Children.Add(newControl);
            }
        }
    }
}
