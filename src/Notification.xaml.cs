/*
 * A notification control whose mouse handlers act on the application's main window rather than on
 * the control itself, letting it drag, minimize or close that window, and dimming its content grid
 * while the pointer is over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PCSpeedUp
{
    public partial class Notification : UserControl
    {
        public Notification()
        {
            InitializeComponent();
        }

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which is true while this
            // MouseLeftButtonDown handler runs.
            Application.Current.MainWindow.DragMove();
        }

        private void LayoutRoot_MouseEnter(object sender, MouseEventArgs e)
        {
            grdContent.Opacity = 0.8;
        }

        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the full opacity set on mouse enter.
            grdContent.Opacity = 1;
        }

        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }
    }
}
