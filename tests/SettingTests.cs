using System;
using System.Drawing;
using System.IO;
using MailSend.Other.Func;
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
            Assert.False(new OEM().LoadFile(Path.Combine(dir, "Data", "Setting", "Missing.oem")));
        }

        [Fact]
        public void RegAnswersEmptyForAValueNeverSaved()
        {
            Assert.Equal(String.Empty, Reg.GetReg(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void DateTimeDiffCountsSecondsFromFirstToSecond()
        {
            DateTime from = new DateTime(2026, 1, 1, 12, 0, 0);
            Assert.Equal(150, Datetime.DateTimeDiff(from, from.AddSeconds(150)));
        }
    }
}
