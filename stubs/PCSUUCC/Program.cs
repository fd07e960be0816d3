// Stand-in for PCSUUCC.exe, the product's USB-cache driver tool that the program starts from its
// own folder (USBControl). It commands no device: it keeps what the tool would leave behind in the
// database that the PCSUService replacement serves (PCSU_DB, else the documents folder that the
// program hands to the service's Initialize, as the registry store names it): the Drives rows, the
// UC_STAT table and the cache's on/off state (table UC_STATUS, which the replacement's
// PCSUUCC.Status answers). The drives are the folders of the drives folder
// (PCSU_DRIVES); those whose letters PCSU_REMOVABLE_DRIVES names (e.g. "E,F") are removable, the
// others fixed. A folder can't measure a device: PCSU_DRIVE_SPEEDS gives the speed (MB/s) and
// access time (ms) of the drives it names (e.g. "C:10:12,E:40:0.5").
//   /scan [refresh]          a Drives row per drive: sizes and file system of the folder's file
//                            system, speed and access time from PCSU_DRIVE_SPEEDS, else measured
//                            there (best of three rounds); rows of gone drives go
//   /install X:\ size sys    the cache of that size on drive X (on no other drive), switched on
//   /on, /off                switches the cache on or off
//   /u                       UC_STAT: the files of the fixed drives, each read once
//   /c, /f                   empties the cache; fills it with the UC_STAT files, as far as it holds
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;
using PCSUStubs;

namespace PCSUUCC
{
    public static class Program
    {
        private static SqliteConnection connection;

        public static void Main(string[] args)
        {
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DbPath() }.ToString());
            connection.Open();
            switch (args[0])
            {
                case "/scan":
                    Scan();
                    break;
                case "/install":
                    Execute("UPDATE Drives SET CacheInstalled=(Name=$0), CacheSize=(CASE Name WHEN $0 THEN $1 ELSE 0 END), CacheUsage=0;",
                        args[1].Substring(0, 2).ToUpperInvariant(), long.Parse(args[2]));
                    Execute(Status, 1);
                    break;
                case "/on":
                    Execute(Status, 1);
                    break;
                case "/off":
                    Execute(Status, 0);
                    break;
                case "/u":
                    Execute("DROP TABLE IF EXISTS UC_STAT; CREATE TABLE UC_STAT (file TEXT NOT NULL, read_counter INTEGER NOT NULL, size INTEGER NOT NULL); BEGIN;");
                    foreach (string drive in Drives().Where(d => !Removable(d)))
                    {
                        foreach (FileInfo file in new DirectoryInfo(drive).EnumerateFiles("*", new EnumerationOptions { RecurseSubdirectories = true }))
                        {
                            Execute("INSERT INTO UC_STAT VALUES ($0, 1, $1);", DrivePaths.ToWindows(file.FullName), file.Length);
                        }
                    }
                    Execute("COMMIT;");
                    break;
                case "/c":
                    Execute("UPDATE Drives SET CacheUsage=0 WHERE CacheInstalled=1;");
                    break;
                case "/f":
                    Execute("UPDATE Drives SET CacheUsage=MIN(CacheSize, (SELECT IFNULL(SUM(size), 0) FROM UC_STAT)) WHERE CacheInstalled=1;");
                    break;
            }
        }

        private static IEnumerable<string> Drives()
        {
            return Directory.GetDirectories(DrivePaths.Folder).Where(d => Path.GetFileName(d).Length == 1 && char.IsLetter(Path.GetFileName(d)[0]));
        }

        private static bool Removable(string drive)
        {
            return (System.Environment.GetEnvironmentVariable("PCSU_REMOVABLE_DRIVES") ?? "").ToUpperInvariant().Split(',', StringSplitOptions.TrimEntries).Contains(Path.GetFileName(drive).ToUpperInvariant());
        }

        private static void Scan()
        {
            List<string> guids = new List<string>();
            foreach (string drive in Drives())
            {
                DriveInfo info = new DriveInfo(drive);
                string guid = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(drive)))).ToString("B");
                guids.Add(guid);

                long speed = 0;
                double accessTime = double.MaxValue;
                string[] given = (System.Environment.GetEnvironmentVariable("PCSU_DRIVE_SPEEDS") ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                    .Select(d => d.Split(':')).FirstOrDefault(d => d[0].Equals(Path.GetFileName(drive), StringComparison.OrdinalIgnoreCase));
                if (given != null)
                {
                    speed = (long)(double.Parse(given[1], CultureInfo.InvariantCulture) * 1024 * 1024);
                    accessTime = double.Parse(given[2], CultureInfo.InvariantCulture);
                }
                for (int i = 0; given == null && i < 3; i++)
                {
                    Measure(drive, ref speed, ref accessTime);
                }

                Execute("INSERT INTO Drives (Name, GUID, Type, FileSystem, TotalSize, FreeSize, Speed, AccessTime, CacheInstalled, CacheSize, CacheUsage) VALUES ($0, $1, $2, $3, $4, $5, $6, $7, 0, 0, 0) " +
                    "ON CONFLICT(GUID) DO UPDATE SET Name=excluded.Name, Type=excluded.Type, FileSystem=excluded.FileSystem, TotalSize=excluded.TotalSize, FreeSize=excluded.FreeSize, Speed=excluded.Speed, AccessTime=excluded.AccessTime;",
                    Path.GetFileName(drive).ToUpperInvariant() + ":", guid, Removable(drive) ? "removeable" : "fixed", info.DriveFormat,
                    info.TotalSize, info.AvailableFreeSpace, Math.Min(speed, int.MaxValue), accessTime);
            }
            Execute("DELETE FROM Drives WHERE GUID NOT IN (SELECT value FROM json_each($0));", System.Text.Json.JsonSerializer.Serialize(guids));
        }

        /// <summary>
        /// Writes a 1 MB file through to the drive and reads it back; keeps the higher speed (bytes
        /// per second over both) and the lower access time (milliseconds to open it and read its
        /// first 4 KB) of this and earlier rounds.
        /// </summary>
        private static void Measure(string drive, ref long speed, ref double accessTime)
        {
            string test = Path.Combine(drive, "PCSUUCC.tmp");
            byte[] data = new byte[1024 * 1024];
            Random.Shared.NextBytes(data);
            Stopwatch watch = Stopwatch.StartNew();
            using (FileStream stream = new FileStream(test, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
            {
                stream.Write(data);
                stream.Flush(true);
            }
            TimeSpan written = watch.Elapsed;
            using (FileStream stream = File.OpenRead(test))
            {
                stream.ReadExactly(data, 0, 4096);
                accessTime = Math.Min(accessTime, (watch.Elapsed - written).TotalMilliseconds);
                stream.ReadExactly(data, 4096, data.Length - 4096);
            }
            speed = Math.Max(speed, (long)(2.0 * data.Length / watch.Elapsed.TotalSeconds));
            File.Delete(test);
        }

        /// <summary>Stores the on/off state given as its value.</summary>
        private const string Status = "CREATE TABLE IF NOT EXISTS UC_STATUS (status INTEGER NOT NULL); DELETE FROM UC_STATUS; INSERT INTO UC_STATUS VALUES ($0);";

        /// <summary>
        /// The replacement's database: PCSU_DB, else PCSpeedUp\PCSpeedUp.db in the Personal folder
        /// (else HOMEPATH) that the program reads from the registry and hands to Initialize.
        /// </summary>
        private static string DbPath()
        {
            string db = System.Environment.GetEnvironmentVariable("PCSU_DB");
            if (db != null)
            {
                return db;
            }
            int kind;
            byte[] data;
            if (!RegistryStore.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal", out kind, out data))
            {
                RegistryStore.GetValue(@"HKEY_CURRENT_USER\Volatile Environment", "HOMEPATH", out kind, out data);
            }
            return Path.Combine(DrivePaths.ToLocal(Encoding.Unicode.GetString(data).TrimEnd('\0')), "PCSpeedUp", "PCSpeedUp.db");
        }

        /// <summary>Runs the statements with the values as parameters $0, $1, ...; a failure ends the program with its message.</summary>
        private static void Execute(string sql, params object[] values)
        {
            SqliteCommand cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("$" + i, values[i]);
            }
            cmd.ExecuteNonQuery();
        }
    }
}
