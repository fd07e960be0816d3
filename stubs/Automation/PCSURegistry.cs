// Stand-in for the COM object "PCSU.Registry" (the program's helper that reads the registry), over
// the registry store file (PCSUStubs.RegistryStore).
using System;
using System.Text;
using PCSUStubs;

namespace PCSU
{
    public class Registry : IDisposable
    {
        public bool IsActive()
        {
            return true;
        }

        /// <summary>"0\r\n&lt;kind&gt;\r\n&lt;base64 data&gt;", or the error code alone.</summary>
        public string GetValue(string root, string subKey, string name)
        {
            int kind;
            byte[] data;
            if (!RegistryStore.GetValue(RegistryStore.Join(root, subKey), name, out kind, out data))
            {
                return RegistryStore.ErrorFileNotFound.ToString();
            }
            return "0\r\n" + kind + "\r\n" + Convert.ToBase64String(data);
        }

        public int GetSubKeyCount(string root, string subKey)
        {
            string key = RegistryStore.Join(root, subKey);
            return RegistryStore.KeyExists(key) ? RegistryStore.GetSubKeyNames(key).Count : -RegistryStore.ErrorFileNotFound;
        }

        public int GetValueCount(string root, string subKey)
        {
            string key = RegistryStore.Join(root, subKey);
            return RegistryStore.KeyExists(key) ? RegistryStore.GetValueNames(key).Count : -RegistryStore.ErrorFileNotFound;
        }

        /// <summary>Each name followed by CRLF.</summary>
        public string GetValueNames(string root, string subKey)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string name in RegistryStore.GetValueNames(RegistryStore.Join(root, subKey)))
            {
                sb.Append(name).Append("\r\n");
            }
            return sb.ToString();
        }

        public string GetSubKeyNames(string root, string subKey)
        {
            return string.Join("\r\n", RegistryStore.GetSubKeyNames(RegistryStore.Join(root, subKey)));
        }

        public void Dispose()
        {
        }
    }
}
