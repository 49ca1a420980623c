/*
 * Null-or-empty string check, a thin wrapper over String.IsNullOrEmpty.
 */
using System;

namespace MailSend.Other.Func
{
    public static class CharVal
    {
        public static Boolean NullOrEmpty(String text)
        {
            return String.IsNullOrEmpty(text);
        }
    }
}
