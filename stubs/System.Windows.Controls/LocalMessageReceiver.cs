// Stand-in for Silverlight's System.Windows.Messaging.LocalMessageReceiver: here it only holds its
// name on this machine. Listen takes an exclusive lock on a file named after it in the temporary
// folder, so a second Listen on the same name, from this or another process, fails.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Messaging
{
    public class LocalMessageReceiver
    {
        // Held for the life of the process, as the receiver holds its name while it listens.
        private static readonly List<FileStream> held = new List<FileStream>();

        private readonly string receiverName;

        public LocalMessageReceiver(string receiverName)
        {
            this.receiverName = receiverName;
        }

        public void Listen()
        {
            try
            {
                FileStream lockFile = new FileStream(Path.Combine(Path.GetTempPath(), receiverName + ".receiver"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                lock (held)
                    held.Add(lockFile);
            }
            catch (IOException e)
            {
                throw new ListenFailedException("A receiver is already listening on " + receiverName, e);
            }
        }
    }
}
