/*
 * Checks OEM loading against the settings file copied beside the test binaries: two link keys, the
 * logo size, and a false result for a missing file.
 */
using System;
using System.Drawing;
using System.IO;
using MailSend.Other.Type.Setting;
using Xunit;

namespace Tests
{
    public class SettingTests
    {
        [Fact]
        public void OemFileLoadsFromTheShippedFileAndFailsWhenMissing()
        {
            String dir = AppDomain.CurrentDomain.BaseDirectory;
            OEM oem = new OEM();
            Assert.True(oem.LoadFile(Path.Combine(dir, "Data", "Setting", "SetOEM.oem")));
            Assert.Equal("http://www.quaravel.com/validate/reg.asp?softid=emailqunfa", oem.GetStr("regurl"));
            Assert.Equal("http://www.quaravel.com/validate/user.asp", oem.GetStr("modifyuser"));
            Assert.Equal(new Size(350, 70), oem.GetImage("loginpic").Size);
            // A fresh OEM, so the failed load is checked apart from the values loaded above.
            Assert.False(new OEM().LoadFile(Path.Combine(dir, "Data", "Setting", "Missing.oem")));
        }
    }
}
