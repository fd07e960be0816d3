// Stand-in for Silverlight's System.Windows.Messaging.ListenFailedException: thrown by
// LocalMessageReceiver.Listen when its name is already taken.
namespace System.Windows.Messaging
{
    public class ListenFailedException : Exception
    {
        public ListenFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
