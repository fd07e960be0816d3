namespace PCSpeedUp.Scanners
{
    /// <summary>
    /// Base class of every scanner.
    /// </summary>
    public class ScannerBase
    {
    }
}
