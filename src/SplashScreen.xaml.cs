/*
 * Code-behind for a splash screen user control; its constructor only loads the layout defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace PCSpeedUp
{
    public partial class SplashScreen : UserControl
    {
        public SplashScreen()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
