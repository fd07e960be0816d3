using System;
using System.IO;
using PCSpeedUp.Misc;
using Xunit;

namespace PCSpeedUp.Tests
{
    public class MiscTests
    {
        [Fact]
        public void LoggerWritesToAppLog()
        {
            string logPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            lock (App.LogExceptionLock)
            {
                // The program sets AppLogPath once; here the writer opened for another path is dropped.
                App.AppLogPath = logPath;
                Utils.logWriter = null;
            }

            Logger.Instance.LogException(new InvalidOperationException("broken"));

            using (StreamReader reader = new StreamReader(new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("[Error] System.InvalidOperationException: broken", reader.ReadToEnd());
        }

        [Fact]
        public void ProcessKeepsWholeOutputWithLineBreaks()
        {
            Process p = new Process();
            p.StartInfo.FileName = "/bin/sh";
            p.StartInfo.Arguments = "-c \"printf 'a\\r\\nb'\"";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.Start(10000);

            Assert.True(p.HasExited);
            Assert.Equal(0, p.ExitCode);
            Assert.Equal("a\r\nb", p.StandardOutput);
        }
    }
}
