/*
 * Signed seconds between two times: negative when to comes before from.
 */
using System;

namespace MailSend.Other.Func
{
    public static class Datetime
    {
        public static Double DateTimeDiff(DateTime from, DateTime to)
        {
            return (to - from).TotalSeconds;
        }
    }
}
