// Stand-in for the COM object "WScript.Shell" (Windows Script Host). Run hands the command to the
// system, which starts the program or opens the page with its default handler, and answers 0 as a
// started command does; a command that can't be started throws, as Run raises an error then.
using System;

namespace WScript
{
    public class Shell : IDisposable
    {
        public int Run(string command)
        {
            // A command line: the program or page, then its arguments.
            string[] parts = command.Split(' ', 2);
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(parts[0], parts.Length > 1 ? parts[1] : "") { UseShellExecute = true });
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
