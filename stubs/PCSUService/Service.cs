// Replacement of the program's privileged local service PCSUService (see Misc/PCSpeedUpSvcProxy.cs
// for the protocol). DB.* run on a SQLite file, RegistryHelper.* write the registry store,
// IOHelper.Delete deletes under the drives folder; the commands that would drive Windows or a device
// (restore points, services, restart, update, USB cache, speed test) are plain stand-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;
using PCSUStubs;

namespace PCSUService
{
    public static class Service
    {
        public const int Port = 4522;

        private static TcpListener listener;
        private static readonly List<TcpClient> clients = new List<TcpClient>();
        private static readonly object dbLock = new object();
        private static string initializedDbPath;
        private static long restorePointSequence;
        private static bool usbCacheInitialized;

        /// <summary>
        /// The database file: PCSU_DB when set, else PCSpeedUp\PCSpeedUp.db in the documents folder
        /// that Initialize was given (under the drives folder).
        /// </summary>
        public static string DbPath
        {
            get { return System.Environment.GetEnvironmentVariable("PCSU_DB") ?? initializedDbPath; }
        }

        public static void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start(listener);
        }

        public static void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
        }

        private static void Accept(object state)
        {
            TcpListener l = (TcpListener)state;
            try
            {
                while (true)
                {
                    TcpClient client = l.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (SocketException)
            {
                // Stop() closed the listener.
            }
        }

        /// <summary>Requests are [int32 byte count][UTF-16 text]; replies [int32 length counting its own 4 bytes][payload].</summary>
        private static void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] header = new byte[4];
                while (true)
                {
                    stream.ReadExactly(header);
                    byte[] body = new byte[BitConverter.ToInt32(header, 0)];
                    stream.ReadExactly(body);
                    byte[] reply = Handle(Encoding.Unicode.GetString(body).Split("^^^"));
                    // One write: the program reads a reply whose header comes alone as incomplete.
                    stream.Write([.. BitConverter.GetBytes(reply.Length + 4), .. reply]);
                }
            }
            catch (Exception)
            {
                // The program closed the connection, or Stop() did.
            }
            finally
            {
                client.Close();
            }
        }

        private static byte[] Handle(string[] args)
        {
            try
            {
                switch (args[0])
                {
                    case "Initialize":
                        string documents = DrivePaths.ToLocal(!string.IsNullOrEmpty(args[2]) ? args[2] : args[1]);
                        if (documents != null)
                        {
                            initializedDbPath = Path.Combine(documents, "PCSpeedUp", "PCSpeedUp.db");
                        }
                        return Int(DbPath != null ? 1 : 0);
                    case "DB.ExecuteNonQuery":
                    case "DB.ExecuteScalar":
                    case "DB.ExecuteReader":
                        return Database(args[0], args[1]);
                    case "RegistryHelper.SetValue":
                        return Long(RegistryStore.SetValue(RegistryStore.Join(args[1], args[2]), args[3], int.Parse(args[4]), Convert.FromBase64String(args[5])));
                    case "RegistryHelper.CreateKey":
                        return Long(RegistryStore.CreateKey(RegistryStore.Join(args[1], args[2] + args[3])));
                    case "RegistryHelper.DeleteKey":
                        return Long(RegistryStore.DeleteKey(RegistryStore.Join(args[1], args[2] + args[3])));
                    case "RegistryHelper.DeleteValue":
                        return Long(RegistryStore.DeleteValue(RegistryStore.Join(args[1], args[2]), args[3]));
                    case "IOHelper.Delete":
                        return Int(PCSU.SysUtils.Delete(args[1]));
                    case "SysUtils.SetRestorePoint":
                        // 100 opens a restore point and gets its number; 101 closes the one given.
                        // No restore point is made here.
                        return Long(args[1] == "100" ? Interlocked.Increment(ref restorePointSequence) : long.Parse(args[3]));
                    case "Service.Start":
                    case "Service.Stop":
                    case "InitiateRestart":
                        // Windows services and restarts are not driven here.
                        return Int(0);
                    case "Update":
                        // The installer is not run here; 1 when it is there to run.
                        return Int(File.Exists(DrivePaths.ToLocal(args[1]) ?? "") ? 1 : 0);
                    case "PCSUUCC.Status":
                        // The first call starts the USB cache (status not yet known); after that it
                        // is what the PCSUUCC.exe stand-in's /install, /on or /off last stored.
                        int status = usbCacheInitialized ? UsbCacheStatus() : -1;
                        usbCacheInitialized = true;
                        return Int(status);
                    case "PCSUService.SpeedTest":
                        return Int(SpeedTest.Start(args[1]) ? 1 : 0);
                }
                throw new Exception("unknown command " + args[0]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("PCSUService: " + string.Join("^^^", args) + ": " + ex.Message);
                return Long(-1);
            }
        }

        /// <summary>1 (on) or 0 (off) as UC_STATUS holds it, 0 while it holds nothing.</summary>
        private static int UsbCacheStatus()
        {
            lock (dbLock)
            {
                using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DbPath }.ToString()))
                {
                    connection.Open();
                    SqliteCommand cmd = connection.CreateCommand();
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS UC_STATUS (status INTEGER NOT NULL); SELECT IFNULL((SELECT status FROM UC_STATUS), 0);";
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
        }

        private static byte[] Int(int value)
        {
            return BitConverter.GetBytes(value);
        }

        private static byte[] Long(long value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Success is [int32 1] followed by the result (a scalar as [3][byte count][UTF-16 text], or
        /// [5] for none; rows as laid out in Community/CsharpSqlite/SQLiteDatabase.cs); a failure
        /// is [int32 0][byte count][UTF-16 message].
        /// </summary>
        private static byte[] Database(string command, string sql)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            try
            {
                lock (dbLock)
                {
                    if (DbPath == null)
                    {
                        throw new Exception("no database: Initialize was not called and PCSU_DB is not set");
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DbPath)));
                    using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DbPath }.ToString()))
                    {
                        connection.Open();
                        SqliteCommand cmd = connection.CreateCommand();
                        cmd.CommandText = sql;
                        w.Write(1);
                        if (command == "DB.ExecuteNonQuery")
                        {
                            cmd.ExecuteNonQuery();
                        }
                        else if (command == "DB.ExecuteScalar")
                        {
                            object value = cmd.ExecuteScalar();
                            if (value == null || value is DBNull)
                            {
                                w.Write(5);
                            }
                            else
                            {
                                w.Write(3);
                                Text(w, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                            }
                        }
                        else
                        {
                            Rows(w, cmd);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ms.SetLength(0);
                w.Write(0);
                Text(w, ex.Message);
            }
            w.Flush();
            return ms.ToArray();
        }

        private static void Text(BinaryWriter w, string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        /// <summary>[rows][cols][total size], then per column [len][name], per cell [len, or -1 for NULL][text].</summary>
        private static void Rows(BinaryWriter w, SqliteCommand cmd)
        {
            List<string> cells = new List<string>();
            List<string> columns = new List<string>();
            int rows = 0;
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    columns.Add(reader.GetName(i));
                }
                while (reader.Read())
                {
                    rows++;
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        cells.Add(reader.IsDBNull(i) ? null : reader.GetString(i));
                    }
                }
            }
            MemoryStream body = new MemoryStream();
            BinaryWriter b = new BinaryWriter(body);
            foreach (string column in columns)
            {
                Text(b, column);
            }
            foreach (string cell in cells)
            {
                if (cell == null)
                {
                    b.Write(-1);
                }
                else
                {
                    Text(b, cell);
                }
            }
            b.Flush();
            w.Write(rows);
            w.Write(columns.Count);
            // The total size is the offset just past the last cell, counted from the result code.
            w.Write(16 + (int)body.Length);
            w.Write(body.ToArray());
        }
    }
}
