// Stand-in for the Blend SDK's System.Windows.Interactivity.Behavior<T>: a DependencyObject with the
// element it is attached to and the OnAttached/OnDetaching overrides. Nothing attaches one here.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
