/*
 * Tells hard disk drives from solid state drives; HDD is the default.
 */
namespace PCSpeedUp.Scanners
{
    public enum MediaType
    {
        HDD,
        SSD
    }
}
