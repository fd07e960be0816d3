using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace PCSpeedUp
{
    /// <summary>
    /// An ObservableCollection that scanners fill from worker threads while a grid is bound to it:
    /// change notices are raised on the thread that created the collection.
    /// </summary>
    public class SynchronisedObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (context == null || context == SynchronizationContext.Current)
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                context.Send(state => base.OnCollectionChanged(e), null);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (context == null || context == SynchronizationContext.Current)
            {
                base.OnPropertyChanged(e);
            }
            else
            {
                context.Send(state => base.OnPropertyChanged(e), null);
            }
        }
    }
}
