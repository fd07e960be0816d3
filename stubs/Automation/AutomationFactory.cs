// Stand-in for Silverlight's System.Runtime.InteropServices.Automation.AutomationFactory (COM
// automation of an out-of-browser app). Filled in by the COM stand-ins issue.
namespace System.Runtime.InteropServices.Automation
{
    public static class AutomationFactory
    {
        public static bool IsAvailable { get { return false; } }

        public static dynamic CreateObject(string progId)
        {
            throw new NotSupportedException(progId);
        }
    }
}
