// Stand-in for the speed test of the program's service: it measures a transfer on loopback
// (127.0.0.1) only, never a server on the internet, and reports through the ST_* values of the
// program's HKLM key in the registry store, as the program's speed test screen polls them.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PCSUStubs;

namespace PCSUService
{
    public static class SpeedTest
    {
        private const int ChunkSize = 64 * 1024;
        private const int Chunks = 512;     // 32 MB each way

        private static int running;

        /// <summary>The key the program reads; a 32-bit service writes it under Wow6432Node on a 64-bit Windows.</summary>
        public static string Key
        {
            get
            {
                return @"HKEY_LOCAL_MACHINE\SOFTWARE\" + (System.Environment.Is64BitOperatingSystem ? @"Wow6432Node\" : "") +
                    @"Rallarix Limited\PC Speed Up";
            }
        }

        /// <summary>Starts a test unless one is running; "auto" or a domain, which is not reached from here.</summary>
        public static bool Start(string server)
        {
            if (Interlocked.CompareExchange(ref running, 1, 0) != 0)
            {
                return false;
            }
            new Thread(Run) { IsBackground = true }.Start();
            return true;
        }

        private static void Set(string name, string value)
        {
            RegistryStore.SetValue(Key, name, 1, Encoding.Unicode.GetBytes(value));
        }

        private static void Run()
        {
            try
            {
                Set("ST_Status", "GettingServer");
                TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
                peer.Start();
                try
                {
                    int port = ((IPEndPoint)peer.LocalEndpoint).Port;
                    Set("ST_Server", "localhost");
                    Set("ST_Domain", "127.0.0.1");
                    Set("ST_CountryCode", "");

                    Set("ST_Status", "Ping");
                    Stopwatch watch = Stopwatch.StartNew();
                    using (TcpClient probe = new TcpClient())
                    {
                        probe.Connect(IPAddress.Loopback, port);
                        watch.Stop();
                        peer.AcceptTcpClient().Close();
                    }
                    Set("ST_Ping", watch.Elapsed.TotalMilliseconds.ToString("0.##", CultureInfo.InvariantCulture));

                    Set("ST_Status", "Download");
                    Set("ST_Download", Transfer(peer, port, true));
                    Set("ST_Status", "Upload");
                    Set("ST_Upload", Transfer(peer, port, false));

                    Set("ST_TimeStamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    Set("ST_Status", "Completed");
                }
                finally
                {
                    peer.Stop();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("PCSUService: SpeedTest: " + ex.Message);
                Set("ST_Status", "ERROR");
            }
            finally
            {
                running = 0;
            }
        }

        /// <summary>
        /// Sends 32 MB between the two ends of a loopback connection (to this side for download, from
        /// it for upload), setting ST_Progress as it goes; the speed in kbit/s.
        /// </summary>
        private static string Transfer(TcpListener peer, int port, bool download)
        {
            using (TcpClient near = new TcpClient())
            {
                near.Connect(IPAddress.Loopback, port);
                using (TcpClient far = peer.AcceptTcpClient())
                {
                    NetworkStream from = (download ? far : near).GetStream();
                    NetworkStream to = (download ? near : far).GetStream();
                    byte[] chunk = new byte[ChunkSize];
                    byte[] buffer = new byte[ChunkSize];
                    Stopwatch watch = Stopwatch.StartNew();
                    Thread sender = new Thread(() =>
                    {
                        for (int i = 0; i < Chunks; i++)
                        {
                            from.Write(chunk, 0, chunk.Length);
                        }
                    });
                    sender.Start();
                    long received = 0;
                    int progress = -1;
                    while (received < (long)ChunkSize * Chunks)
                    {
                        received += to.ReadAtLeast(buffer, 1);
                        int percent = (int)(received * 10 / ((long)ChunkSize * Chunks)) * 10;
                        if (percent != progress)
                        {
                            Set("ST_Progress", (progress = percent).ToString());
                        }
                    }
                    sender.Join();
                    watch.Stop();
                    double kbits = received * 8 / 1024.0;
                    return (kbits / watch.Elapsed.TotalSeconds).ToString("0", CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
