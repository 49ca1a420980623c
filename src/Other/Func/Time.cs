/*
 * Gives a tick-count timestamp string and sets the machine's local clock through the Windows
 * SetLocalTime call, except on Unix.
 */
using System;
using System.Runtime.InteropServices;

namespace MailSend.Other.Func
{
    public static class Time
    {
        /// <summary>
        /// Sequential layout matches the Win32 SYSTEMTIME structure: eight 16-bit fields in this
        /// order, which SetLocalTime reads by position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SystemTime
        {
            public UInt16 Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Boolean SetLocalTime(ref SystemTime time);

        public static String TimestampStr()
        {
            // Ticks are 100-nanosecond steps since year 1, so the string is a long decimal that
            // grows with the clock.
            return DateTime.Now.Ticks.ToString();
        }

        public static void SetDate(DateTime date)
        {
            // SetLocalTime is Windows' own: Mono has no such entry point elsewhere, and the clock stays as it is
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return;
            SystemTime time = new SystemTime
            {
                Year = (UInt16)date.Year,
                Month = (UInt16)date.Month,
                DayOfWeek = (UInt16)date.DayOfWeek,
                Day = (UInt16)date.Day,
                Hour = (UInt16)date.Hour,
                Minute = (UInt16)date.Minute,
                Second = (UInt16)date.Second,
                Milliseconds = (UInt16)date.Millisecond
            };
            // A failure, such as lacking the right to change the clock, leaves the clock as it was
            // and raises nothing here.
            SetLocalTime(ref time);
        }
    }
}
