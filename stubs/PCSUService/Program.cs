// Replacement of the program's privileged local service PCSUService: a console program that serves
// the program's requests on 127.0.0.1:4522 until it is stopped (Ctrl+C).
using System;
using System.Threading;

namespace PCSUService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Service.Start();
            Console.WriteLine("PCSUService replacement listening on 127.0.0.1:" + Service.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
