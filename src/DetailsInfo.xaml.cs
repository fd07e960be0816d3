/*
 * Child dialog that shows the given text in its description box and reports OK as true and Cancel
 * as false through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCSpeedUp
{
    public partial class DetailsInfo : ChildWindow
    {
        public DetailsInfo( string info )
        {
            InitializeComponent();

            txtDescription.Text = info;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
