/*
 * Three location kinds: registry, file and service, numbered from 1.
 */
namespace PCSpeedUp.Scanners
{
    public enum LocationType
    {
        Registry = 1,
        File = 2,
        Service = 3
    }
}
