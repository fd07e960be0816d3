// Stand-in for Silverlight's System.Runtime.InteropServices.Automation.AutomationFactory (COM
// automation of an out-of-browser app). It makes the stand-ins of the COM objects the program uses;
// it is available when PCSU_REGISTRY_STORE and PCSU_DRIVES are set, as on a machine with the helper.
namespace System.Runtime.InteropServices.Automation
{
    public static class AutomationFactory
    {
        public static bool IsAvailable
        {
            get
            {
                return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PCSU_REGISTRY_STORE")) &&
                    !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PCSU_DRIVES"));
            }
        }

        public static dynamic CreateObject(string progId)
        {
            switch (progId)
            {
                case "PCSU.Registry":
                    return new PCSU.Registry();
                case "PCSU.SysUtils":
                    return new PCSU.SysUtils();
                case "WScript.Shell":
                    return new WScript.Shell();
            }
            throw new COMException("Invalid class string: " + progId);
        }
    }
}
