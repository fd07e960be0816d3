// Replacement of the program's privileged local service PCSUService (filled in by its issue).
namespace PCSUService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
