/*
 * Lazily creates two COM automation objects by ProgID and hands them out as dynamic values, cached
 * separately for each thread. Each getter returns null when COM automation is unavailable, or when
 * creation or the IsActive check fails; in that case the next access tries again.
 */
using System;
using System.Runtime.InteropServices.Automation;
using PCSpeedUp.Misc;

namespace PCSpeedUp.Misc
{
    public class COMHelper : IDisposable
    {
        /// <summary>
        /// ThreadStatic gives each thread its own cache, so a thread other than the creating one
        /// starts with null and creates its own object.
        /// </summary>
        [ThreadStatic]
        static dynamic sysUtils;

        [ThreadStatic]
        private static dynamic registryHelper;

        private COMHelper
            ()
        {
        }

        public static dynamic Registry
        {
            get
            {
                // Creation is attempted only while the field is null, so a successful object is
                // reused on this thread.
                if (registryHelper == null && AutomationFactory.IsAvailable)
                {
                    try
                    {
                        registryHelper = AutomationFactory.CreateObject("PCSU.Registry");

                        // An inactive object is dropped and the thrown exception is caught just
                        // below, so the caller gets null and the error is reported.
                        if (!registryHelper.IsActive())
                        {
                            registryHelper = null;
                            throw new Exception("ERROR: PCSUHelper.Registry.IsActive returned FALSE");
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Instance.LogAndReportException(exception);
                    }
                }

                return registryHelper;
            }
        }

        public static dynamic SysUtils
        {
            get
            {
                if (sysUtils == null && AutomationFactory.IsAvailable)
                {
                    try
                    {
                        sysUtils = AutomationFactory.CreateObject("PCSU.SysUtils");

                        if (!sysUtils.IsActive())
                        {
                            sysUtils = null;
                            throw new Exception("ERROR: PCSUHelper.SysUtils.IsActive returned FALSE");
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Instance.LogAndReportException(exception);
                    }
                }

                return sysUtils;
            }
        }

        void IDisposable.Dispose()
        {
            sysUtils.Dispose();
            registryHelper.Dispose();
        }
    }
}
