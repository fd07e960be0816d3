/*
 * Copies a Header value held by the behavior onto the DataGridColumn it is attached to. The value
 * is copied once when the behavior attaches and again each time the Header dependency property
 * changes after that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace PCSpeedUp
{
    public class ColumnHeaderBehavior : Behavior<DataGridColumn>
    {
        public const string HeaderPropertyName = "Header";
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(HeaderPropertyName, typeof(object),
               typeof(ColumnHeaderBehavior), new PropertyMetadata(new PropertyChangedCallback(HandleHeaderChanged)));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// A change that arrives before attachment is skipped because AssociatedObject is still
        /// null. OnAttached then copies the current value, so the column still gets the latest
        /// header.
        /// </summary>
        private static void HandleHeaderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ColumnHeaderBehavior beh = obj as ColumnHeaderBehavior;
            if (beh == null || beh.AssociatedObject == null)
                return;

            beh.AssociatedObject.Header = args.NewValue;
        }

        protected override void OnAttached()
        {
            if (this.AssociatedObject.Equals(null))
                return;

            this.AssociatedObject.Header = Header;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
