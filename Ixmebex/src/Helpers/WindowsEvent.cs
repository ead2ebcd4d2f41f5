using System;
using System.Diagnostics;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// Writes messages and exceptions to the trace listeners and to the system event log under
    /// the application's name.
    /// </summary>
    public static class WindowsEvent
    {
        private static readonly string s_Source = AppDomain.CurrentDomain.FriendlyName;

        /// <summary>
        /// Logs an exception as an error.
        /// </summary>
        public static void Log(Exception ex)
        {
            Log(ex.ToString(), EventLogEntryType.Error);
        }

        /// <summary>
        /// Logs a message followed by an exception as an error.
        /// </summary>
        public static void Log(Exception ex, string sMessage)
        {
            Log(sMessage + "\r\n" + ex.ToString(), EventLogEntryType.Error);
        }

        /// <summary>
        /// Logs a message as a warning.
        /// </summary>
        public static void Log(string sMessage)
        {
            Log(sMessage, EventLogEntryType.Warning);
        }

        /// <summary>
        /// Logs a message with the given entry type. An event log that refuses the entry (for
        /// example, no right to create the source) leaves only the trace line.
        /// </summary>
        public static void Log(string sMessage, EventLogEntryType eType)
        {
            Trace.WriteLine(eType + ": " + sMessage);
            try
            {
                EventLog.WriteEntry(s_Source, sMessage, eType);
            }
            catch (Exception)
            {
            }
        }
    }
}
