global using OS = PCSpeedUp.WindowsVersion;
global using WinVersion = PCSpeedUp.WindowsVersion;

namespace PCSpeedUp
{
    /// <summary>
    /// Windows releases in release order, so versions compare with &lt; and &gt;=. App.winVersion
    /// holds the running one; WinVersion and OS are other names for this enum.
    /// </summary>
    public enum WindowsVersion
    {
        WindowsXp,
        Vista,
        Win7,
        Win8
    }
}
