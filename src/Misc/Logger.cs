/*
 * A single shared Logger appends timestamped lines to the file at App.AppLogPath and can also send
 * exceptions off as reports. LogMessage opens the shared append-mode writer Utils.logWriter on
 * first use and writes under App.LogExceptionLock, swallowing any failure; if the writer could not
 * be opened it stays null and is tried again on the next call. LogAndReportException logs the
 * optional message and the exception, then hands both to Utils.CallErrorLog on a new thread.
 */
using System;
using System.IO;
using System.Threading;

namespace PCSpeedUp.Misc
{
    public class Logger
    {
        public enum MessageType
        {
            Info,
            Warning,
            Error,
            UserLog,
            Boottimer
        }

        private static readonly Logger instance = new Logger();

        public static Logger Instance
        {
            get { return instance; }
        }

        private Logger()
        {
        }

        public void LogMessage(string message, MessageType type)
        {
            // Nothing is written until App.AppLogPath is set at start-up.
            if (String.IsNullOrEmpty(App.AppLogPath))
                return;

            lock (App.LogExceptionLock)
            {
                try
                {
                    if (Utils.logWriter == null)
                        Utils.logWriter = new StreamWriter(App.AppLogPath, true) { AutoFlush = true };
                    // Each line is the local time to the second, then the MessageType name in
                    // square brackets, then the message.
                    Utils.logWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + type + "] " + message);
                }
                catch (Exception)
                {
                }
            }
        }

        public void LogException(Exception ex)
        {
            LogMessage(ex.GetType() + ": " + ex.Message + System.Environment.NewLine + ex.StackTrace, MessageType.Error);
        }

        public void LogAndReportException(Exception ex)
        {
            LogAndReportException("", ex);
        }

        public void LogAndReportException(string message, Exception ex)
        {
            if (!String.IsNullOrEmpty(message))
                LogMessage(message, MessageType.Error);
            LogException(ex);

            try
            {
                // The report is sent on its own thread, under the limits of Utils.CallErrorLog.
                Utils.ErrorData data = new Utils.ErrorData() { msg = message, ex = ex, OSVersion = App.OSVersion };
                // A failure to create or start the thread is logged here rather than passed on to
                // the caller.
                new Thread(new ParameterizedThreadStart(Utils.CallErrorLog)).Start(data);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }
    }
}
