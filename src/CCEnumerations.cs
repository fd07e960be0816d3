/*
 * Declares the value sets the program shares for answers, browsers, extension kinds, junk file
 * groups, safety levels, service categories, Command Center status, threats, antivirus variants
 * and window types. No member sets an explicit number, so each one takes its position counted from
 * zero.
 */
namespace PCSpeedUp
{
    /// <summary>
    /// NULL is zero, so it is the default of any unset Answer and is kept apart from NONE and SKIP.
    /// </summary>
    public enum Answer
    {
        NULL,
        TRUE,
        FALSE,
        NONE,
        SKIP
    }

    public enum BrowserType
    {
        None,
        IE,
        Firefox,
        Chrome
    }

    public enum ExtensionType
    {
        NONE,
        FILE,
        FOLDER,
        REGISTRY,
        UNINSTALLER
    }

    public enum JunkFilesType
    {
        TemporaryInternetFiles,
        TemporaryFolders,
        JavaFiles,
        ChromeCache,
        FirefoxCache,
        Other
    }

    public enum LevelSafety
    {
        Safe,
        Not,
        CheckRisk
    }

    /// <summary>
    /// Unknown is zero and is the default, while NONE comes last with the value 18.
    /// </summary>
    public enum ServiceCategory
    {
        Unknown,
        RemoteDesktop,
        ShareFiles,
        LocalArea,
        UserAccount,
        ScheduledTasks,
        Telnet,
        Printer,
        Indexes,
        Offline,
        Firewall,
        VMachine,
        Home,
        ParentControl,
        SmartCard,
        Network,
        Fax,
        DiagnosticsTracking,
        NONE
    }

    /// <summary> Status for Command Center </summary>
    public enum Status
    {
        // Scaning CommandCenter Items
        SCAN,
        // Fixing CommandCenter Items
        FIX,
        // Detected infected Items
        DETECTED,
        // Selected infected Items
        SELECTED,
        // Scanning for browser extensions
        Scanning
    }


    public enum ThreatType
    {
        Virus,
        Malware,
        Other
    }

    /// <summary>
    /// Empty is declared last, so a default VariantAV is NotPaid rather than Empty.
    /// </summary>
    public enum VariantAV
    {
        NotPaid,
        PaidPCSU,
        PaidWP,
        Empty
    }


    /// <summary> Windows from Command Center </summary>
    public enum WindowType
    {
        Services,
        StartupManager,
        Antivirus,
        Optimized
    }

}
