using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// Runs a program through System.Diagnostics.Process and keeps its whole output as text
    /// </summary>
    public class Process
    {
        private System.Diagnostics.Process process = new System.Diagnostics.Process();
        private StringBuilder output = new StringBuilder();
        private Task reader;

        public ProcessStartInfo StartInfo
        {
            get { return process.StartInfo; }
        }

        public bool HasExited
        {
            get { return process.HasExited; }
        }

        public int ExitCode
        {
            get { return process.ExitCode; }
        }

        /// <summary>
        /// The output read so far, line breaks kept; all of it once the program has exited
        /// </summary>
        public string StandardOutput
        {
            get
            {
                if (reader != null && process.HasExited)
                    reader.Wait();
                lock (output)
                    return output.ToString();
            }
        }

        /// <summary>
        /// Starts the program and waits up to timeout milliseconds for it to exit
        /// </summary>
        public void Start(int timeout)
        {
            process.Start();
            if (process.StartInfo.RedirectStandardOutput)
            {
                reader = Task.Run(() =>
                {
                    char[] buffer = new char[4096];
                    int count;
                    while ((count = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                        lock (output)
                            output.Append(buffer, 0, count);
                });
            }
            process.WaitForExit(timeout);
        }

        public void Stop()
        {
            process.Kill(true);
            process.WaitForExit();
        }
    }
}
