// Stand-in for the Windows registry: one plain text file named by PCSU_REGISTRY_STORE, shared by the
// PCSU.Registry stand-in (reads) and the PCSUService replacement (writes).
//
// One line per key or value, fields separated by tabs:
//   HKEY_CURRENT_USER\Software\X                          a key (keys that hold values need no line)
//   HKEY_CURRENT_USER\Software\X<TAB>Name<TAB>1<TAB>text  a value: name ("" = default), kind, data
// The data is the text itself for String (1) and ExpandString (2) values on one line; any other
// value is written as ":" followed by the base64 of its raw bytes. Names compare case-insensitively.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PCSUStubs
{
    public static class RegistryStore
    {
        public const int ErrorFileNotFound = 2;

        private static readonly object storeLock = new object();

        private class Entry
        {
            public string Key;
            public string Name;     // null for a key line
            public int Kind;
            public byte[] Data;
        }

        public static string FilePath
        {
            get { return System.Environment.GetEnvironmentVariable("PCSU_REGISTRY_STORE"); }
        }

        /// <summary>"HKEY_USERS" and "A\B\" give "HKEY_USERS\A\B".</summary>
        public static string Join(string root, string subKey)
        {
            subKey = (subKey ?? "").Trim('\\');
            return subKey.Length == 0 ? root.ToUpperInvariant() : root.ToUpperInvariant() + "\\" + subKey;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsUnder(string key, string parent)
        {
            return key.Length > parent.Length + 1 && key[parent.Length] == '\\' &&
                key.StartsWith(parent, StringComparison.OrdinalIgnoreCase);
        }

        private static List<Entry> Load()
        {
            List<Entry> entries = new List<Entry>();
            string path = FilePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return entries;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] f = line.Split('\t', 4);
                Entry e = new Entry { Key = f[0].Trim('\\') };
                if (f.Length == 4)
                {
                    e.Name = f[1];
                    e.Kind = int.Parse(f[2]);
                    e.Data = f[3].StartsWith(":") ? Convert.FromBase64String(f[3].Substring(1)) : Encoding.Unicode.GetBytes(f[3]);
                }
                entries.Add(e);
            }
            return entries;
        }

        private static void Save(List<Entry> entries)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Entry e in entries)
            {
                sb.Append(e.Key);
                if (e.Name != null)
                {
                    sb.Append('\t').Append(e.Name).Append('\t').Append(e.Kind).Append('\t').Append(Format(e.Kind, e.Data));
                }
                sb.Append('\n');
            }
            // Written aside and moved over the store, so a reader never sees half a file.
            string tmp = FilePath + "." + Guid.NewGuid().ToString("N");
            File.WriteAllText(tmp, sb.ToString());
            File.Move(tmp, FilePath, true);
        }

        private static string Format(int kind, byte[] data)
        {
            if ((kind == 1 || kind == 2) && data.Length % 2 == 0)
            {
                string text = Encoding.Unicode.GetString(data);
                if (text.IndexOfAny(new[] { '\r', '\n', '\0' }) < 0 && !text.StartsWith(":") &&
                    Encoding.Unicode.GetBytes(text).SequenceEqual(data))
                {
                    return text;
                }
            }
            return ":" + Convert.ToBase64String(data);
        }

        public static bool KeyExists(string key)
        {
            lock (storeLock)
            {
                // A key counts as present when a line names it or any line lies under it, so on an
                // empty store even HKEY_CURRENT_USER is missing, unlike Windows, where the root
                // hives always exist.
                return Load().Any(e => Same(e.Key, key) || IsUnder(e.Key, key));
            }
        }

        public static bool GetValue(string key, string name, out int kind, out byte[] data)
        {
            lock (storeLock)
            {
                Entry v = Load().FirstOrDefault(e => e.Name != null && Same(e.Key, key) && Same(e.Name, name ?? ""));
                kind = v == null ? 0 : v.Kind;
                data = v == null ? null : v.Data;
                return v != null;
            }
        }

        public static List<string> GetValueNames(string key)
        {
            lock (storeLock)
            {
                return Load().Where(e => e.Name != null && Same(e.Key, key)).Select(e => e.Name).ToList();
            }
        }

        public static List<string> GetSubKeyNames(string key)
        {
            lock (storeLock)
            {
                return Load().Where(e => IsUnder(e.Key, key))
                    .Select(e => e.Key.Substring(key.Length + 1).Split('\\')[0])
                    .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }
        }

        public static int SetValue(string key, string name, int kind, byte[] data)
        {
            lock (storeLock)
            {
                List<Entry> entries = Load();
                Entry v = entries.FirstOrDefault(e => e.Name != null && Same(e.Key, key) && Same(e.Name, name ?? ""));
                if (v == null)
                {
                    entries.Add(v = new Entry { Key = key, Name = name ?? "" });
                }
                v.Kind = kind;
                v.Data = data;
                Save(entries);
                return 0;
            }
        }

        public static int CreateKey(string key)
        {
            lock (storeLock)
            {
                List<Entry> entries = Load();
                if (!entries.Any(e => Same(e.Key, key) || IsUnder(e.Key, key)))
                {
                    entries.Add(new Entry { Key = key });
                    Save(entries);
                }
                return 0;
            }
        }

        /// <summary>Deletes the key with its values and subkeys.</summary>
        public static int DeleteKey(string key)
        {
            lock (storeLock)
            {
                List<Entry> entries = Load();
                // The key, its values and every subkey go in one step, unlike the Windows
                // RegDeleteKey, which refuses a key that still has subkeys. A key with no line
                // returns 2, the Windows ERROR_FILE_NOT_FOUND.
                if (entries.RemoveAll(e => Same(e.Key, key) || IsUnder(e.Key, key)) == 0)
                {
                    return ErrorFileNotFound;
                }
                Save(entries);
                return 0;
            }
        }

        public static int DeleteValue(string key, string name)
        {
            lock (storeLock)
            {
                List<Entry> entries = Load();
                Entry v = entries.FirstOrDefault(e => e.Name != null && Same(e.Key, key) && Same(e.Name, name ?? ""));
                if (v == null)
                {
                    return ErrorFileNotFound;
                }
                // The key stays when its last value goes.
                entries[entries.IndexOf(v)] = new Entry { Key = key };
                Save(entries);
                return 0;
            }
        }
    }
}
