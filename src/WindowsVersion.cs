namespace PCSpeedUp
{
    /// <summary>
    /// Windows releases in release order, so versions compare with &lt; and &gt;=. App.winVersion
    /// holds the running one.
    /// </summary>
    public enum WindowsVersion
    {
        WindowsXp,
        Vista,
        Win7,
        Win8
    }
}
