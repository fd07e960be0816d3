// Stand-in for the COM object "PCSU.SysUtils" (the program's helper for file, path and system calls).
// Windows paths are mapped onto the drives folder (PCSUStubs.DrivePaths) and the work is done there;
// environment variables come from the registry store's environment keys; memory, CPU and network
// figures are this machine's (/proc).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PCSUStubs;

namespace PCSU
{
    public class SysUtils : IDisposable
    {
        private const int ErrorAccessDenied = 5;

        private static readonly string[] environmentKeys = new[]
        {
            @"HKEY_CURRENT_USER\Volatile Environment",
            @"HKEY_CURRENT_USER\Environment",
            @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment"
        };

        public bool IsActive()
        {
            return true;
        }

        public void Dispose()
        {
        }

        public bool CreateDirectory(string path)
        {
            string local = DrivePaths.ToLocal(path);
            if (local == null)
            {
                return false;
            }
            Directory.CreateDirectory(local);
            return true;
        }

        public bool DirectoryExists(string path)
        {
            string local = DrivePaths.ToLocal(path);
            return local != null && Directory.Exists(local);
        }

        public bool FileExists(string path)
        {
            string local = DrivePaths.ToLocal(path);
            return local != null && File.Exists(local);
        }

        /// <summary>The length of a file in bytes, or 0 when it does not exist.</summary>
        public long GetFileSize(string path)
        {
            string local = DrivePaths.ToLocal(path);
            return local != null && File.Exists(local) ? new FileInfo(local).Length : 0;
        }

        /// <summary>The full path under which this machine's file functions open the file: its local path.</summary>
        public string GetFullPathName(string path)
        {
            return DrivePaths.ToLocal(path);
        }

        /// <summary>%NAME% as the user's, then the machine's environment keys give it; unknown names stay.</summary>
        public string ExpandEnvironmentVariables(string text)
        {
            return Expand(text, 0);
        }

        private static string Expand(string text, int depth)
        {
            return Regex.Replace(text, "%([^%]+)%", m =>
            {
                foreach (string key in environmentKeys)
                {
                    int kind;
                    byte[] data;
                    if (RegistryStore.GetValue(key, m.Groups[1].Value, out kind, out data) && (kind == 1 || kind == 2))
                    {
                        string value = Encoding.Unicode.GetString(data).TrimEnd('\0');
                        // A value may name others (%SystemRoot%\TEMP); two levels are enough.
                        return depth < 2 ? Expand(value, depth + 1) : value;
                    }
                }
                return m.Value;
            });
        }

        /// <summary>"total|available" bytes of physical memory.</summary>
        public string GlobalMemoryStatus()
        {
            string[] lines = File.ReadAllLines("/proc/meminfo");
            return MemInfo(lines, "MemTotal:") + "|" + MemInfo(lines, "MemAvailable:");
        }

        private static ulong MemInfo(string[] lines, string name)
        {
            string line = lines.First(l => l.StartsWith(name));
            return ulong.Parse(line.Substring(name.Length).Trim().Split(' ')[0]) * 1024;
        }

        /// <summary>Bytes received so far by all network interfaces but loopback.</summary>
        public string GetNetworkUsage()
        {
            ulong received = 0;
            foreach (string line in File.ReadAllLines("/proc/net/dev").Skip(2))
            {
                string[] parts = line.Split(':');
                if (parts[0].Trim() != "lo")
                {
                    received += ulong.Parse(parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)[0]);
                }
            }
            return received.ToString();
        }

        /// <summary>"idle|kernel|user" in 100 ns units; kernel time includes idle time, as Windows counts it.</summary>
        public string GetSystemTimesEx()
        {
            // cpu user nice system idle iowait irq softirq steal, in clock ticks of 10 ms
            ulong[] t = File.ReadLines("/proc/stat").First().Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Skip(1).Take(7).Select(ulong.Parse).ToArray();
            ulong idle = t[3] + t[4];
            ulong kernel = t[2] + t[5] + t[6] + idle;
            ulong user = t[0] + t[1];
            return (idle * 100000) + "|" + (kernel * 100000) + "|" + (user * 100000);
        }

        public bool Is64BitOS()
        {
            return System.Environment.Is64BitOperatingSystem;
        }

        /// <summary>The full path of fileName in the folders of path (";"-separated), or of %PATH%; "" when none has it.</summary>
        public string SearchPath(string path, string fileName)
        {
            // Only a path that names a drive can exist as given.
            if (FileExists(fileName))
            {
                return fileName;
            }
            string folders = string.IsNullOrEmpty(path) ? ExpandEnvironmentVariables("%PATH%") : path;
            foreach (string folder in folders.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string candidate = folder.TrimEnd('\\') + "\\" + fileName;
                if (FileExists(candidate))
                {
                    return candidate;
                }
            }
            return "";
        }

        public string PathUnquoteSpaces(string path)
        {
            return path.Length > 1 && path.StartsWith("\"") && path.EndsWith("\"") ? path.Substring(1, path.Length - 2) : path;
        }

        /// <summary>"file.dll,-101" gives "file.dll".</summary>
        public string PathParseIconLocation(string location)
        {
            int comma = location.LastIndexOf(',');
            int index;
            return comma >= 0 && int.TryParse(location.Substring(comma + 1), out index) ? location.Substring(0, comma).Trim() : location.Trim();
        }

        /// <summary>"C:\x\y" gives "C:\"; "" for a path without a root.</summary>
        public string PathStripToRoot(string path)
        {
            if (path.Length >= 2 && path[1] == ':' && char.IsLetter(path[0]))
            {
                return path.Substring(0, 2) + "\\";
            }
            if (path.StartsWith("\\\\"))
            {
                string[] parts = path.Substring(2).Split('\\');
                return parts.Length >= 2 ? "\\\\" + parts[0] + "\\" + parts[1] + "\\" : "";
            }
            return "";
        }

        /// <summary>Fixed (3) for a drive that the drives folder has, a network drive (4) for a share, else no root (1).</summary>
        public int GetDriveType(string root)
        {
            if (root.StartsWith("\\\\"))
            {
                return 4;
            }
            return DirectoryExists(PathStripToRoot(root)) ? 3 : 1;
        }

        public bool DirectoryOrFileMove(string from, string to)
        {
            string source = DrivePaths.ToLocal(from);
            string target = DrivePaths.ToLocal(to);
            if (source == null || target == null)
            {
                return false;
            }
            if (Directory.Exists(source))
            {
                Directory.Move(source, target);
                return true;
            }
            if (File.Exists(source))
            {
                File.Move(source, target);
                return true;
            }
            return false;
        }

        /// <summary>0 when deleted, 2 when there is no such file or folder, 5 when it cannot be deleted.</summary>
        public int DirectoryOrFileDelete(string path)
        {
            return Delete(path);
        }

        public static int Delete(string path)
        {
            string local = DrivePaths.ToLocal(path);
            try
            {
                if (local != null && Directory.Exists(local))
                {
                    Directory.Delete(local, true);
                    return 0;
                }
                if (local != null && File.Exists(local))
                {
                    File.Delete(local);
                    return 0;
                }
            }
            catch (Exception)
            {
                return ErrorAccessDenied;
            }
            return RegistryStore.ErrorFileNotFound;
        }

        /// <summary>The folders under folder that match pattern, each followed by "|".</summary>
        public string EnumerateDirectories(string folder, string pattern, int recursive)
        {
            return Enumerate(folder, pattern, recursive, true);
        }

        /// <summary>The files under folder that match pattern, each followed by "|".</summary>
        public string EnumerateFiles(string folder, string pattern, int recursive)
        {
            return Enumerate(folder, pattern, recursive, false);
        }

        private static string Enumerate(string folder, string pattern, int recursive, bool directories)
        {
            string local = DrivePaths.ToLocal(folder);
            if (local == null || !Directory.Exists(local))
            {
                return "";
            }
            EnumerationOptions options = new EnumerationOptions
            {
                MatchType = MatchType.Win32,
                MatchCasing = MatchCasing.CaseInsensitive,
                RecurseSubdirectories = recursive == 1,
                IgnoreInaccessible = true,
                AttributesToSkip = 0
            };
            StringBuilder sb = new StringBuilder();
            foreach (string entry in directories ? Directory.EnumerateDirectories(local, pattern, options) : Directory.EnumerateFiles(local, pattern, options))
            {
                sb.Append(DrivePaths.ToWindows(entry)).Append('|');
            }
            return sb.ToString();
        }

        public bool WriteAllLines(string file, string text)
        {
            string local = DrivePaths.ToLocal(file);
            if (local == null)
            {
                return false;
            }
            File.WriteAllText(local, text);
            return true;
        }

        /// <summary>The whole text of a file, the counterpart of WriteAllLines.</summary>
        public string ReadAllLines(string file)
        {
            return File.ReadAllText(DrivePaths.ToLocal(file));
        }
    }
}
