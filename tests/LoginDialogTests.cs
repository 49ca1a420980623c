using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MailSend.AppLogin;
using MailSend.Other.Func;
using MailSend.Other.Type.Setting;
using Xunit;

namespace Tests
{
    public class LoginDialogTests
    {
        private readonly List<String> boxes = new List<String>();

        // Shows the dialog through ShowDialog(ref, ref); each step runs once no message box is open,
        // and every message box that opens is closed and its caption kept.
        private DialogResult Drive(TAppLogin login, ref UserType user, ref OEM oem, params Action[] steps)
        {
            Queue<Action> queue = new Queue<Action>(steps);
            Int32 idle = 0;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != login);
                if (box != null)
                {
                    boxes.Add(box.Text);
                    box.Close();
                }
                else if (queue.Count > 0)
                    login.BeginInvoke(queue.Dequeue());
                else if (++idle == 10)
                    login.Close();
            };
            timer.Start();
            try
            {
                return login.ShowDialog(ref user, ref oem);
            }
            finally
            {
                timer.Dispose();
            }
        }

        private static T Find<T>(Form form, String name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void OpensWithLogoAndSavedUsernameAndFocusOnPassword()
        {
            String saved = Reg.GetReg("username");
            Reg.SaveReg("username", "tester");
            try
            {
                using (TAppLogin login = new TAppLogin())
                {
                    UserType user = new UserType();
                    OEM oem = new OEM();
                    String username = null;
                    Control focused = null;
                    DialogResult res = Drive(login, ref user, ref oem, () =>
                    {
                        username = Find<TextBox>(login, "TextUsername").Text;
                        focused = login.ActiveControl;
                        Find<Button>(login, "ButtonTry").PerformClick();
                    });
                    Assert.Equal(DialogResult.OK, res);
                    Assert.Equal("tester", username);
                    Assert.Same(Find<TextBox>(login, "TextPassword"), focused);
                    Assert.Equal(new System.Drawing.Size(350, 70), Find<PictureBox>(login, "ImageLogo").Image.Size);
                }
            }
            finally
            {
                Reg.SaveReg("username", saved);
            }
        }

        [Fact]
        public void TrialGivesTrialUserAfterInfoBoxAndNoOemBesideTheTestHost()
        {
            using (TAppLogin login = new TAppLogin())
            {
                UserType user = null;
                OEM oem = new OEM();
                DialogResult res = Drive(login, ref user, ref oem, () => Find<Button>(login, "ButtonTry").PerformClick());
                Assert.Equal(DialogResult.OK, res);
                Assert.Equal(new[] { "提示" }, boxes);
                Assert.Equal("免费试用", user.Type);
                Assert.InRange(user.Expire, DateTime.Now.AddYears(1).AddMinutes(-1), DateTime.Now.AddYears(1));
                Assert.Null(oem);
            }
        }

        [Fact]
        public void CancelLeavesUserAndOemAsTheyWere()
        {
            using (TAppLogin login = new TAppLogin())
            {
                UserType user = new UserType(), before = user;
                OEM oem = new OEM(), oemBefore = oem;
                DialogResult res = Drive(login, ref user, ref oem, () => Find<Button>(login, "ButtonCancel").PerformClick());
                Assert.Equal(DialogResult.Cancel, res);
                Assert.Empty(boxes);
                Assert.Same(before, user);
                Assert.Same(oemBefore, oem);
            }
        }

        [Fact]
        public void LinksOpenTheirUrlInTheBrowser()
        {
            String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            String browser = Path.Combine(dir, "browser"), opened = Path.Combine(dir, "opened");
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            Environment.SetEnvironmentVariable("BROWSER", "sh " + browser);
            using (TAppLogin login = new TAppLogin())
            {
                UserType user = new UserType();
                OEM oem = null;
                MethodInfo click = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
                Drive(login, ref user, ref oem, () =>
                {
                    foreach (String name in new[] { "LinkLabelRegAccount", "LinkLabelChangePassword" })
                    {
                        LinkLabel link = Find<LinkLabel>(login, name);
                        click.Invoke(link, new Object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                    }
                    login.Close();
                });
            }
            for (Int32 i = 0; i < 50 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 2); i++)
                Thread.Sleep(200);
            Assert.Equal(new[] { "http://www.quaravel.com/validate/reg.asp?softid=emailqunfa", "http://www.quaravel.com/validate/user.asp" },
                File.ReadAllLines(opened).OrderBy(l => l));
        }
    }
}
