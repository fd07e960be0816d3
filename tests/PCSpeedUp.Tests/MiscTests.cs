using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PCSpeedUp.Misc;
using Xunit;
using DriveInfo = PCSpeedUp.Misc.DriveInfo;
using DriveType = PCSpeedUp.Misc.DriveType;
using EnvironmentVariableTarget = PCSpeedUp.Misc.EnvironmentVariableTarget;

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

    [Collection("Service")]
    public class MiscServiceTests
    {
        private readonly ServiceFixture fixture;

        public MiscServiceTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EnvironmentReadsWhereWindowsKeepsIt()
        {
            fixture.SetValue(@"HKEY_CURRENT_USER\Environment", "PCSU_HOME", @"C:\Users\tester");
            fixture.SetExpandValue(@"HKEY_CURRENT_USER\Environment", "PCSU_TMP", @"%PCSU_HOME%\Temp");
            fixture.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment", "PCSU_TMP", @"C:\Windows\Temp");
            fixture.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Cache", @"C:\Users\tester\Cache");

            string userTemp = Misc.Environment.GetEnvironmentVariable("PCSU_TMP", EnvironmentVariableTarget.User);
            Assert.Equal(@"%PCSU_HOME%\Temp", userTemp);
            Assert.Equal(@"C:\Users\tester\Temp", Misc.Environment.ExpandEnvironmentVariables(userTemp));
            Assert.Equal(@"C:\Windows\Temp", Misc.Environment.GetEnvironmentVariable("PCSU_TMP", EnvironmentVariableTarget.Machine));
            Assert.Null(Misc.Environment.GetEnvironmentVariable("PCSU_NOT_SET", EnvironmentVariableTarget.User));
            Assert.Equal(@"C:\Users\tester\Cache", Misc.Environment.GetFolderPath(Misc.Environment.SpecialFolder.InternetCache));
        }

        [Fact]
        public void DrivesAreTheLettersWithARoot()
        {
            fixture.CreateDirectory(@"C:\PCSU_DriveTest");

            DriveInfo[] drives = DriveInfo.GetDrives();

            DriveInfo c = Assert.Single(drives, d => d.Name == @"C:\");
            Assert.Equal(DriveType.Fixed, c.DriveType);
            Assert.Contains(c.RootDirectory.EnumerateDirectories(), d => d.Name == "PCSU_DriveTest");
            Assert.DoesNotContain(drives, d => d.Name == @"Q:\");
        }

        [Fact]
        public void JunkFileListReadsBackWhatWasWritten()
        {
            fixture.CreateDirectory(@"C:\PCSU_Results");
            ObservableCollection<JunkFileProblem> junk = new ObservableCollection<JunkFileProblem>();
            ProblemsHelper.AddJunkFileProblem(junk, @"C:\Temp\a.tmp", JunkFileProblem.ActionType.Delete);
            ProblemsHelper.AddJunkFileProblem(junk, @"C:\Temp\b.old", JunkFileProblem.ActionType.Delete);

            ProblemsHelper.SerializeJunkFileProblemsToFile(junk, @"C:\PCSU_Results\junk.txt");
            ObservableCollection<JunkFileProblem> read = ProblemsHelper.DeserializeJunkFileProblemsFromFile(@"C:\PCSU_Results\junk.txt");

            Assert.Equal(new[] { @"C:\Temp\a.tmp", @"C:\Temp\b.old" }, read.Select(p => p.Path));
        }
    }
}
