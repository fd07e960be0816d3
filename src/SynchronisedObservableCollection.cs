using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace PCSpeedUp
{
    /// <summary>
    /// An ObservableCollection that scanners fill from worker threads while a grid is bound to it:
    /// change notices are raised on the application's UI thread.
    /// </summary>
    public class SynchronisedObservableCollection<T> : ObservableCollection<T>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Dispatcher dispatcher = Application.Current == null ? null : Application.Current.Dispatcher;

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                dispatcher.Invoke(() => base.OnCollectionChanged(e));
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            Dispatcher dispatcher = Application.Current == null ? null : Application.Current.Dispatcher;

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                base.OnPropertyChanged(e);
            }
            else
            {
                dispatcher.Invoke(() => base.OnPropertyChanged(e));
            }
        }
    }
}
