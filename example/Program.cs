/*
 * Shows the login dialog once with a fresh user and no OEM settings, then prints the result and
 * whatever the dialog left in both references.
 */
using System;
using System.Windows.Forms;
using MailSend.AppLogin;
using MailSend.Other.Type.Setting;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            UserType user = new UserType();
            OEM oem = null;
            DialogResult res;
            using (TAppLogin login = new TAppLogin())
                res = login.ShowDialog(ref user, ref oem);
            Console.WriteLine("DialogResult: " + res);
            Console.WriteLine("Username: " + user.Username);
            Console.WriteLine("Type: " + user.Type);
            Console.WriteLine("Expire: " + user.Expire);
            // A loaded OEM without a regurl key prints an empty URL, since GetStr never returns
            // null.
            Console.WriteLine(oem == null ? "OEM: none" : "OEM regurl: " + oem.GetStr("regurl"));
        }
    }
}
