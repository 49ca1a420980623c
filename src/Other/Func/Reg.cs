/*
 * Reads and writes string values under one key of the current user's registry hive.
 */
using System;
using Microsoft.Win32;

namespace MailSend.Other.Func
{
    public static class Reg
    {
        private const String KeyPath = @"Software\MailSend";

        public static String GetReg(String name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                // A missing key and a missing value both read as an empty string, never null.
                return key == null ? String.Empty : Convert.ToString(key.GetValue(name, String.Empty));
            }
        }

        public static void SaveReg(String name, String value)
        {
            // CreateSubKey opens the key or creates it first, so the first save works.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
