/*
 * A modal child window that shows a message with an OK button, sizing itself roughly from the text
 * length and colouring its border by message kind. The typed constructor chains to the text
 * constructor, so size and text are set before the border colour is chosen. OK reports a
 * DialogResult of true, Esc reports false, and right clicks are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PCSpeedUp.MessageBox
{
    using System.Text.RegularExpressions;

    public partial class MsgBox : ChildWindow
    {
        public enum MessageBoxType
        {
            Information,
            Warning,
            Error,
            InfoUSB
        }

        public MsgBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Estimates size at 7 pixels per character plus 50, so "Hello" gives a width of 85.
        /// Multi-line text takes its width from the first line only and its height at 14 per line
        /// plus 178, so two lines give 206. Single-line text keeps the height set in XAML.
        /// </summary>
        public MsgBox(String Message)
        {
            InitializeComponent();
            if (!Message.Contains(Environment.NewLine))
            {
                Width = Message.Length * 7 + 50;
            }
            else
            {
                string[] split = Regex.Split(Message, Environment.NewLine);
                Width = split[0].Length * 7 + 50;
                Height = split.Length * 14 + 115 + 9 + 54;//Height of Border title, textbox and ok button
            }
            MessageTextBlock.Text = Message;
        }



        public MsgBox(String Message, MessageBoxType type)
            : this(Message)
        {
            // Only these three kinds recolour the border; InfoUSB keeps the brush set in XAML.
            switch (type)
            {
                case MessageBoxType.Error:
                    ColorBorder.BorderBrush = new SolidColorBrush(Colors.Red);
                    break;

                case MessageBoxType.Warning:
                    ColorBorder.BorderBrush = new SolidColorBrush(Colors.Magenta);
                    break;

                case MessageBoxType.Information:
                    ColorBorder.BorderBrush = new SolidColorBrush(Colors.White);
                    break;
            }
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }


        private void ChildWindow_KeyDown(object sender, KeyEventArgs e)
        {
            //Cancel when Esc is pressed
            if (e.Key.Equals(Key.Escape))
            {
                DialogResult = false;
            }
        }

        private void ChildWindow_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from routing any further up the element tree.
            e.Handled = true;
        }
    }
}
