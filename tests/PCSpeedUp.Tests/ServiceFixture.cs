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
        private readonly string root = Path.Combine(Path.GetTempPath(), "pcsu-tests-" + Guid.NewGuid().ToString("N"));

        public ServiceFixture()
        {
            Directory.CreateDirectory(Path.Combine(root, "drives", "C"));
            System.Environment.SetEnvironmentVariable("PCSU_REGISTRY_STORE", Path.Combine(root, "registry.txt"));
            System.Environment.SetEnvironmentVariable("PCSU_DRIVES", Path.Combine(root, "drives"));
            System.Environment.SetEnvironmentVariable("PCSU_DB", Path.Combine(root, "PCSpeedUp.db"));
            // Another test run on this machine may hold the port for a while: wait for it.
            for (int i = 0; ; i++)
            {
                try
                {
                    PCSUService.Service.Start();
                    break;
                }
                catch (System.Net.Sockets.SocketException e) when (e.SocketErrorCode == System.Net.Sockets.SocketError.AddressAlreadyInUse && i < 600)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Writes a value into the store: a string as String, an int as DWord. key is the full name
        /// ("HKEY_CURRENT_USER\Software\X").
        /// </summary>
        public void SetValue(string key, string name, object value)
        {
            if (value is int)
            {
                RegistryStore.SetValue(key, name, 4, BitConverter.GetBytes((int)value));
            }
            else
            {
                RegistryStore.SetValue(key, name, 1, Encoding.Unicode.GetBytes((string)value));
            }
        }

        /// <summary>Writes a REG_EXPAND_SZ value ("%SystemRoot%\x").</summary>
        public void SetExpandValue(string key, string name, string value)
        {
            RegistryStore.SetValue(key, name, 2, Encoding.Unicode.GetBytes(value));
        }

        /// <summary>Creates the file (and its folders) that stands for a Windows path (C:\x is &lt;drives&gt;/C/x); returns its local path.</summary>
        public string WriteFile(string windowsPath, string text = "")
        {
            string local = DrivePaths.ToLocal(windowsPath);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, text);
            return local;
        }

        public void Dispose()
        {
            PCSUService.Service.Stop();
            try
            {
                Directory.Delete(root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
