using System;
using System.Collections.Generic;
using System.IO;

namespace PCSpeedUp.Misc
{
    public static class FileHelper
    {
        /// <summary>
        /// Reads a text file through the COM helper (the counterpart of its WriteAllLines) and
        /// returns its lines
        /// </summary>
        public static IEnumerable<string> ReadLines(string path)
        {
            List<string> lines = new List<string>();
            using (StringReader reader = new StringReader((string)COMHelper.SysUtils.ReadAllLines(path)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    lines.Add(line);
            }
            return lines;
        }
    }
}
