// Stand-in for Silverlight's System.Windows.ApplicationUnhandledExceptionEventArgs: the exception
// that reached the application and whether a handler has handled it. App raises it from WPF's
// DispatcherUnhandledException.
namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }
}
