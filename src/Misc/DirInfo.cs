/*
 * Wraps a directory path and lists its subdirectories and files by calling a COM object obtained
 * from COMHelper.SysUtils, which returns all matches as one '|'-separated string that each method
 * splits into DirInfo or FileInformation objects. The constructor trims the path and derives the
 * display name from the text after the last slash or backslash, and that trimmed path is what
 * every query sends. Counting and extension-based listing also take a BackgroundWorker and its
 * DoWorkEventArgs, so a cancellation request stops the work and marks the event as cancelled.
 * Every query catches and logs exceptions and then returns what it has gathered so far, or zero,
 * instead of throwing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// 目录
    /// </summary>
    public class DirInfo
    {
        /// <summary>
        /// Every enumeration sends this value unchanged to the COM helper, so assigning FullName or
        /// Name later changes only what is displayed, not what is searched.
        /// </summary>
        private string dirPath;    //全路径
        private string name;    //目录名
        private string fullName;    //全路径

        /// <summary>
        /// 构建方法
        /// </summary>
        /// <param name="dirPath"></param>
        public DirInfo(string dirPath)
        {
            // A null argument throws here because Trim is called on it, before Init runs.
            this.dirPath = dirPath.Trim();
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Name and FullName both start as the whole path; Name is narrowed below only when a
            // separator is found.
            string sDirPath = name = fullName = dirPath;
            //判断文件夹
            if ((dirPath.EndsWith(@"\") || dirPath.EndsWith(@"/")))
            {
                // Trailing separators are removed so the name comes from the last real segment;
                // FullName still keeps them.
                sDirPath = dirPath.TrimEnd(new char[] { '\\', '/' });
            }

            int iWindows = sDirPath.LastIndexOf('\\');
            int iLinux = sDirPath.LastIndexOf('/');
            // The later of the two separators wins, so mixed paths work; if neither occurs both
            // are -1.
            int index = iWindows > iLinux ? iWindows : iLinux;
            
            // Index 0 (a path such as "/x") or -1 leaves Name as the full path. Example:
            // "C:\Temp\Logs\" trims to "C:\Temp\Logs", whose last '\' is at 7, so Name becomes
            // "Logs".
            if (index > 0)
            {
                name = sDirPath.Substring(index + 1);
            }
        }
        /// <summary>
        /// 全路径
        /// </summary>
        public string FullName
        {
            set { fullName = value; }
            get { return fullName; }
        }
        /// <summary>
        /// 名
        /// </summary>
        public string Name
        {
            set { name = value; }
            get { return name; }
        }

        /// <summary>
        /// 枚举出目录列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DirInfo> EnumerateDirectories()
        {
            // Lists only immediate subdirectories, with no filtering beyond the "*" pattern.
            return EnumerateDirectories("*", SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// 按照查找模式 pattern 枚举出目录列表
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public IList<DirInfo> EnumerateDirectories(String pattern, SearchOption options)
        {
            List<DirInfo> resultList = new List<DirInfo>(10);

            try
            {
                String findPath = String.Empty;
                // The COM call expects an integer flag rather than SearchOption: 0 for the top
                // level only, 1 for the whole tree.
                int Recursive = 0;  //标识是否递归查询
                switch (options)
                { 
                    case SearchOption.TopDirectoryOnly:
                        Recursive = 0;
                        break;
                    case SearchOption.AllDirectories:
                        Recursive = 1;
                        break;
                }

                dynamic sysUtils = COMHelper.SysUtils;
                findPath = sysUtils.EnumerateDirectories(dirPath,pattern,Recursive);

                // Empty or whitespace pieces, such as one after a trailing '|', are skipped below,
                // so they produce no entries.
                String[] pathAry = findPath.Split(new char[] { '|' });
                foreach (String p in pathAry)
                {
                    if (!String.IsNullOrWhiteSpace(p))
                    {
                        resultList.Add(new DirInfo(p));
                    }
                }
            }
            catch (Exception e) { Logger.Instance.LogException(e); }

            // After an exception this holds whatever entries were added before it was thrown.
            return resultList;
        }

        /// <summary>
        /// 按照查找模式 pattern 统计目录下的子目录个数
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="options"></param>
        /// <param name="dwea"></param>
        /// <param name="worker"></param>
        /// <returns></returns>
        public int CountDirectories(String pattern, SearchOption options, DoWorkEventArgs dwea, BackgroundWorker worker)
        {
            int Count = 0;
            try
            {
                int Recursive = 0;  //标识是否递归查询
                switch (options)
                {
                    case SearchOption.TopDirectoryOnly:
                        Recursive = 0;
                        break;
                    case SearchOption.AllDirectories:
                        Recursive = 1;
                        break;
                }

                // The first check lets a cancelled worker skip the COM query entirely; the method
                // then returns 0.
                if (worker.CancellationPending)
                {
                    dwea.Cancel = true;
                    return Count;
                }

                dynamic sysUtils = COMHelper.SysUtils;
                String findPath = sysUtils.EnumerateDirectories(dirPath, pattern, Recursive);

                // The second check covers cancellation requested while the possibly slow COM query
                // was running.
                if (worker.CancellationPending)
                {
                    dwea.Cancel = true;
                    return Count;
                }

                String[] pathAry = findPath.Split(new char[] { '|' });
                // The count assumes every entry is followed by a '|'. Example: "A|B|" splits into
                // "A", "B" and "", giving 3 - 1 = 2.
                Count = pathAry.Length - 1;
            }
            catch (Exception e) { Logger.Instance.LogException(e); }

            return Count;
        }

        /// <summary>
        /// 枚举出文件列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<FileInformation> EnumerateFiles()
        {
            // Lists only files directly in this directory that match "*".
            return EnumerateFiles("*", SearchOption.TopDirectoryOnly);
        }
        /// <summary>
        /// 按照 传入的 patterns数组 枚举出文件列表
        /// 不包括子文件夹里的文件
        /// </summary>
        /// <param name="patterns"></param>
        /// <param name="dwea"></param>
        /// <param name="worker"></param>
        /// <returns></returns>
        public IEnumerable<FileInformation> EnumeratePatternFiles(string[] patterns, DoWorkEventArgs dwea, BackgroundWorker worker)
        {
            // The same as EnumerateExtensionFiles, but always restricted to the top level.
            return EnumerateExtensionFiles(patterns, SearchOption.TopDirectoryOnly, dwea, worker);
        }


        /// <summary>
        /// 按照 传入的 patterns数组 枚举出文件列表
        /// </summary>
        /// <param name="patterns"></param>
        /// <param name="options"></param>
        /// <param name="dwea"></param>
        /// <param name="worker"></param>
        /// <returns></returns>
        public IList<FileInformation> EnumerateExtensionFiles(string[] patterns, SearchOption options, DoWorkEventArgs dwea, 
            BackgroundWorker worker)
        {
            List<FileInformation> resultList = new List<FileInformation>(10);

            try
            {
                StringBuilder strBuilder = new StringBuilder();
                int Recursive = 0;  //标识是否递归查询
                switch (options)
                {
                    case SearchOption.TopDirectoryOnly:
                        Recursive = 0;
                        break;
                    case SearchOption.AllDirectories:
                        Recursive = 1;
                        break;
                }

                // Each pattern is queried separately and the raw results are appended into one
                // string, so a file matched by two patterns appears twice.
                for (int i = 0; i < patterns.Length; i++)
                {
                    dynamic sysUtils = COMHelper.SysUtils;
                    strBuilder.Append(sysUtils.EnumerateFiles(dirPath,patterns[i],Recursive));

                    // Cancellation is checked after each pattern's query; stopping here returns an
                    // empty list because nothing has been parsed yet.
                    if (worker.CancellationPending)
                    {
                        dwea.Cancel = true;
                        return resultList;
                    }
                }

                if(strBuilder.Length!=0)
                {
                    // This drops the final character, treated as the trailing '|', so the split
                    // yields no empty last entry. Example: "a.log|b.tmp|" becomes "a.log|b.tmp"
                    // and yields two files.
                    strBuilder.Remove(strBuilder.Length - 1, 1);
                    String[] fileList = strBuilder.ToString().Split(new char[] { '|' });

                    foreach (String file in fileList)
                    {
                        // Checked once per file, so a cancelled run returns the files built up to
                        // that point.
                        if (worker.CancellationPending)
                        {
                            dwea.Cancel = true;
                            return resultList;
                        }

                        resultList.Add(new FileInformation(file));
                    }
                }
            }
            catch (Exception e) { Logger.Instance.LogException(e); }

            return resultList;
        }




        /// <summary>
        /// 按照查找模式 pattern 枚举出文件列表
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public IList<FileInformation> EnumerateFiles(String pattern, SearchOption options)
        {
            List<FileInformation> resultList = new List<FileInformation>(10);

            try
            {
                String findPath = String.Empty;
                int Recursive = 0;  //标识是否递归查询
                switch (options)
                {
                    case SearchOption.TopDirectoryOnly:
                        Recursive = 0;
                        break;
                    case SearchOption.AllDirectories:
                        Recursive = 1;
                        break;
                }

                dynamic sysUtils = COMHelper.SysUtils;
                // The same '|'-separated format as the directory query; blank pieces are skipped
                // below.
                findPath = sysUtils.EnumerateFiles(dirPath,pattern,Recursive);

                String[] pathAry = findPath.Split(new char[] { '|' });
                foreach (String p in pathAry)
                {
                    if (!String.IsNullOrWhiteSpace(p))
                    {
                        resultList.Add(new FileInformation(p));
                    }
                }
            }
            catch (Exception e) { Logger.Instance.LogException(e); }

            return resultList;
        }
    }

    /// <summary>
    /// A plain holder of three strings for a drive item; it has no behaviour.
    /// </summary>
    public class DriveContent
    {
        public string DriveContentName { get; set; }
        public string DriveContentType { get; set; }
        public string Path { get; set; }
    }
}
