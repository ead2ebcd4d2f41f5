/*
 * Sets the Windows clock from a CommonTime by copying its date and time fields into a native
 * SYSTEMTIME struct and passing it to kernel32's SetSystemTime. The caller gets false if the
 * native call fails or if an exception is caught and logged.
 */
using System;
using System.Runtime.InteropServices;

using Ixmebex.Helpers;

namespace Ixmebex.Time
{
    /// <summary>
    /// Provide mechanism to set Windows time
    /// </summary>
    class PCSystemTime
    {
        /// <summary>
        /// Sequential layout keeps the eight 16-bit fields in declared order, matching the native
        /// struct that SetSystemTime reads by position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }

        /// <summary>
        /// Set the PC system time
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetSystemTime([In] ref SYSTEMTIME st);

        /// <summary>
        /// Set the UTC time
        /// </summary>
        /// <param name="time"></param>
        /// <returns>True on success, false on failure</returns>
        static internal bool SetUTCTime(CommonTime time)
        {
            bool retval = true;
            try
            {
                // wDayOfWeek and wMilliseconds keep their zero default, so any fraction of a
                // second is dropped.
                SYSTEMTIME st = new SYSTEMTIME();
                st.wYear = (short)time.Year;
                st.wMonth = (short)time.Month;
                st.wDay = (short)time.Day;
                st.wHour = (short)time.Hour;
                st.wMinute = (short)time.Minute;
                st.wSecond = (short)time.Second;

                // SetSystemTime treats the fields as UTC. Its false result is passed straight
                // back, and SetLastError lets the error code be read afterwards.
                retval = SetSystemTime(ref st);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
                retval = false;
            }
            return retval;
        }
    }
}
