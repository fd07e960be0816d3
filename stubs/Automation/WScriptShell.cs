// Stand-in for the COM object "WScript.Shell" (Windows Script Host). Run would start a program or open
// a page with its default handler; nothing is started here, and it answers 0 as a started command does.
using System;

namespace WScript
{
    public class Shell : IDisposable
    {
        public int Run(string command)
        {
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
