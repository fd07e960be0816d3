using System;
using System.Collections.Generic;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// The environment of the Windows user, read through the COM helper and the registry
    /// </summary>
    public static class Environment
    {
        public enum SpecialFolder
        {
            ApplicationData,
            LocalApplicationData,
            InternetCache,
            Fonts,
            Personal
        }

        // The value names under the user's Shell Folders key
        private static readonly Dictionary<SpecialFolder, string> shellFolders = new Dictionary<SpecialFolder, string>()
        {
            { SpecialFolder.ApplicationData, "AppData" },
            { SpecialFolder.LocalApplicationData, "Local AppData" },
            { SpecialFolder.InternetCache, "Cache" },
            { SpecialFolder.Fonts, "Fonts" },
            { SpecialFolder.Personal, "Personal" }
        };

        public static string NewLine
        {
            get { return System.Environment.NewLine; }
        }

        public static string ExpandEnvironmentVariables(string name)
        {
            return COMHelper.SysUtils.ExpandEnvironmentVariables(name);
        }

        /// <summary>
        /// Reads the variable where Windows keeps it: the user's (or, for Machine, the computer's)
        /// Environment key, unexpanded. Returns null when it is not set.
        /// </summary>
        public static string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target)
        {
            string keyName = target == EnvironmentVariableTarget.Machine
                ? @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment"
                : @"HKEY_CURRENT_USER\Environment";
            return (string)RegistryHelper.GetValue(keyName, variable, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
        }

        /// <summary>
        /// Returns the folder from the user's Shell Folders, or an empty string when it is not set
        /// </summary>
        public static string GetFolderPath(SpecialFolder folder)
        {
            return (string)RegistryHelper.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", shellFolders[folder], "");
        }
    }
}
