// Stand-in for the Windows drives: the folder named by PCSU_DRIVES holds one folder per drive letter,
// so C:\x\y is <folder>/C/x/y. Shared by the PCSU.SysUtils stand-in and the PCSUService replacement.
using System;
using System.IO;
using System.Linq;

namespace PCSUStubs
{
    public static class DrivePaths
    {
        public static string Folder
        {
            get { return System.Environment.GetEnvironmentVariable("PCSU_DRIVES"); }
        }

        /// <summary>
        /// The local path of a Windows path, or null for one that names no drive. A path that starts
        /// with one backslash is on drive C. Each part takes the case of an existing entry, as Windows
        /// names do not tell case apart.
        /// </summary>
        public static string ToLocal(string windowsPath)
        {
            if (string.IsNullOrEmpty(windowsPath) || string.IsNullOrEmpty(Folder))
            {
                return null;
            }
            string p = windowsPath.Trim().Replace('/', '\\');
            if (p.StartsWith("\\") && !p.StartsWith("\\\\"))
            {
                p = "C:" + p;
            }
            if (p.Length < 2 || p[1] != ':' || !char.IsLetter(p[0]))
            {
                return null;
            }
            string local = Path.Combine(Folder, char.ToUpperInvariant(p[0]).ToString());
            foreach (string part in p.Substring(2).Split('\\', StringSplitOptions.RemoveEmptyEntries))
            {
                string match = Directory.Exists(local)
                    ? Directory.EnumerateFileSystemEntries(local).Select(Path.GetFileName)
                        .FirstOrDefault(n => string.Equals(n, part, StringComparison.OrdinalIgnoreCase))
                    : null;
                local = Path.Combine(local, match ?? part);
            }
            return local;
        }

        /// <summary>The Windows path of a local path under the drives folder.</summary>
        public static string ToWindows(string localPath)
        {
            string rest = Path.GetRelativePath(Folder, localPath).Replace('/', '\\');
            int sep = rest.IndexOf('\\');
            return sep < 0 ? rest + ":\\" : rest.Substring(0, sep) + ":" + rest.Substring(sep);
        }
    }
}
