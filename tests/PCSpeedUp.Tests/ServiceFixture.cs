using System;
using System.IO;
using System.Text;
using PCSUStubs;
using Xunit;

namespace PCSpeedUp.Tests
{
    /// <summary>
    /// Tests that need the service, the registry or the drives are in [Collection("Service")]: they
    /// share one PCSUService replacement on 127.0.0.1:4522, over a fresh registry store, drives folder
    /// and database in a temporary folder.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }

    public class ServiceFixture : IDisposable
    {
        public string Root { get; private set; }
        public string StorePath { get; private set; }
        public string DrivesPath { get; private set; }
        public string DbPath { get; private set; }

        public ServiceFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "pcsu-tests-" + Guid.NewGuid().ToString("N"));
            StorePath = Path.Combine(Root, "registry.txt");
            DrivesPath = Path.Combine(Root, "drives");
            DbPath = Path.Combine(Root, "PCSpeedUp.db");
            Directory.CreateDirectory(Path.Combine(DrivesPath, "C"));
            File.WriteAllText(StorePath, "");
            System.Environment.SetEnvironmentVariable("PCSU_REGISTRY_STORE", StorePath);
            System.Environment.SetEnvironmentVariable("PCSU_DRIVES", DrivesPath);
            System.Environment.SetEnvironmentVariable("PCSU_DB", DbPath);
            // Another test run on this machine may hold the port for a while: wait for it.
            for (int i = 0; ; i++)
            {
                try
                {
                    PCSUService.Service.Start();
                    break;
                }
                catch (System.Net.Sockets.SocketException) when (i < 600)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Writes a value into the store: a string as String, int as DWord, long as QWord, string[]
        /// as MultiString, byte[] as Binary. key is the full name ("HKEY_CURRENT_USER\Software\X").
        /// </summary>
        public void SetValue(string key, string name, object value)
        {
            int kind;
            byte[] data;
            if (value is string)
            {
                kind = 1;
                data = Encoding.Unicode.GetBytes((string)value);
            }
            else if (value is int)
            {
                kind = 4;
                data = BitConverter.GetBytes((int)value);
            }
            else if (value is long)
            {
                kind = 11;
                data = BitConverter.GetBytes((long)value);
            }
            else if (value is string[])
            {
                kind = 7;
                data = Encoding.Unicode.GetBytes(string.Join("\0", (string[])value) + "\0\0");
            }
            else
            {
                kind = 3;
                data = (byte[])value;
            }
            RegistryStore.SetValue(key, name, kind, data);
        }

        /// <summary>Writes a REG_EXPAND_SZ value ("%SystemRoot%\x").</summary>
        public void SetExpandValue(string key, string name, string value)
        {
            RegistryStore.SetValue(key, name, 2, Encoding.Unicode.GetBytes(value));
        }

        public void CreateKey(string key)
        {
            RegistryStore.CreateKey(key);
        }

        /// <summary>The local path that stands for a Windows path (C:\x is &lt;drives&gt;/C/x).</summary>
        public string LocalPath(string windowsPath)
        {
            return DrivePaths.ToLocal(windowsPath);
        }

        /// <summary>Creates the file (and its folders) that stands for a Windows path; returns its local path.</summary>
        public string WriteFile(string windowsPath, string text = "")
        {
            string local = LocalPath(windowsPath);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, text);
            return local;
        }

        /// <summary>Creates the folder that stands for a Windows path; returns its local path.</summary>
        public string CreateDirectory(string windowsPath)
        {
            string local = LocalPath(windowsPath);
            Directory.CreateDirectory(local);
            return local;
        }

        public void Dispose()
        {
            PCSUService.Service.Stop();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
