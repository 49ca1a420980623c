/*
 * Fetches a page's text over HTTP as UTF-8 and opens links in the system's browser.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;

namespace MailSend.Other.Func
{
    public static class NetWork
    {
        public static String GetUrlText(String url)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(url);
                }
            }
            catch (WebException)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Whatever object is given, its string form is what gets opened, quoted as one argument on
        /// Unix.
        /// </summary>
        public static void OpenLink(Object link)
        {
            // Mono's shell execute does not open a URL: hand it to xdg-open there
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + link + "\"");
            else
                Process.Start(link.ToString());
        }
    }
}
