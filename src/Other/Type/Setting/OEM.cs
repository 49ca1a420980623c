/*
 * Reads key-value lines into a dictionary, then serves them as strings or decodes one into an
 * image; a key that no loaded line set reads as empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace MailSend.Other.Type.Setting
{
    // The OEM settings file: UTF-8 lines "key=value"; an image is the base64 of its PNG.
    public class OEM
    {
        private readonly Dictionary<String, String> values = new Dictionary<String, String>();

        public Boolean LoadFile(String path)
        {
            String[] lines;
            try
            {
                lines = File.ReadAllLines(path, Encoding.UTF8);
            }
            catch (Exception)
            {
                return false;
            }
            foreach (String line in lines)
            {
                Int32 split = line.IndexOf('=');
                // split > 0 skips lines with no '=' or a leading '='; a repeated key keeps its
                // last value, and " a = b=c " stores key "a" with value "b=c".
                if (split > 0)
                    values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
            return true;
        }

        public String GetStr(String key)
        {
            String value;
            return values.TryGetValue(key, out value) ? value : String.Empty;
        }

        public Image GetImage(String key)
        {
            // The stream stays open because a GDI+ image needs its source stream while it lives; a
            // missing key decodes to no bytes, which FromStream rejects.
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(GetStr(key))));
        }
    }
}
