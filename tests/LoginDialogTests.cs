/*
 * Drives the real login dialog from inside its own modal loop: a WinForms timer ticks every 300 ms
 * on the UI thread, closes any other open form and records its caption, posts the queued test
 * steps one per tick, and closes the dialog after ten idle ticks. Tests then check the dialog
 * result, the captions seen, and what the dialog left in the ref user and OEM. Server requests
 * made through the default web proxy are steered to a closed port or a one-shot HTTP server inside
 * the test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MailSend.AppLogin;
using MailSend.Other.Func;
using MailSend.Other.Type.Setting;
using Xunit;

namespace Tests
{
    // Needs the login server's stand-in behind http_proxy, as the README's test command starts it.
    public class LoginDialogTests : IDisposable
    {
        /// <summary>
        /// Set inside Drive so the timer can tell the dialog from boxes; xUnit makes a new instance
        /// per test and calls Dispose after it.
        /// </summary>
        private TAppLogin login;
        /// <summary>
        /// Captions of the boxes the timer closed, in the order they closed.
        /// </summary>
        private readonly List<String> boxes = new List<String>();
        private UserType user = new UserType();
        private OEM oem = new OEM();
        private String username, password;
        /// <summary>
        /// Set by Keep while the dialog is open, so asserts can read the state at that step after
        /// ShowDialog returns.
        /// </summary>
        private Control focused;

        public void Dispose()
        {
            login?.Dispose();
        }

        // Makes the dialog and shows it through ShowDialog(ref, ref); each step runs once no message
        // box is open, every message box that opens, the constructor's too, is closed and its caption
        // kept, and an idle dialog is closed.
        private DialogResult Drive(params Action[] steps)
        {
            Queue<Action> queue = new Queue<Action>(steps);
            // Ticks with nothing left to do; the tenth, about three seconds after the last step,
            // closes the dialog so no test hangs.
            Int32 idle = 0;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                timer.Tick += (s, e) =>
                {
                    // Any open form other than the dialog counts as a box, and one is closed per
                    // tick, so a step only runs once every box is gone.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != login);
                    if (box != null)
                    {
                        boxes.Add(box.Text);
                        box.Close();
                    }
                    else if (login == null)
                        return;
                    else if (queue.Count > 0)
                        login.BeginInvoke(queue.Dequeue());
                    else if (++idle == 10)
                        login.Close();
                };
                // Started before the constructor so boxes it opens are caught too; until login is
                // assigned, ticks without a box return early.
                timer.Start();
                login = new TAppLogin();
                return login.ShowDialog(ref user, ref oem);
            }
        }

        // Drive with the code's server requests sent through the given proxy instead.
        private DialogResult DriveThrough(String proxyUrl, params Action[] steps)
        {
            // DefaultWebProxy is process-wide, hence the restore in finally so later tests don't
            // inherit it.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy(proxyUrl);
            try
            {
                return Drive(steps);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        private T Find<T>(String name) where T : Control
        {
            // Searches nested containers too; [0] throws IndexOutOfRangeException if no control
            // has that name.
            return (T)login.Controls.Find(name, true)[0];
        }

        private void Click(String button)
        {
            // PerformClick raises Click only when the button can be selected, that is visible and
            // enabled.
            Find<Button>(button).PerformClick();
        }

        private void Login(String name, String pass)
        {
            Find<TextBox>("TextUsername").Text = name;
            Find<TextBox>("TextPassword").Text = pass;
            Click("ButtonLogin");
        }

        /// <summary>
        /// Runs as its own step, so it sees the fields and focus after every earlier box has
        /// closed.
        /// </summary>
        private void Keep()
        {
            username = Find<TextBox>("TextUsername").Text;
            password = Find<TextBox>("TextPassword").Text;
            focused = login.ActiveControl;
        }

        [Fact]
        public void OpensWithLogoAndSavedUsernameAndFocusOnPassword()
        {
            // The value outlives the test, so the previous one is put back in finally.
            String saved = Reg.GetReg("username");
            Reg.SaveReg("username", "tester");
            try
            {
                Drive(Keep, () => Click("ButtonCancel"));
            }
            finally
            {
                Reg.SaveReg("username", saved);
            }
            Assert.Equal("tester", username);
            // After ShowDialog the form is hidden, not disposed, so Find still reaches its
            // controls for identity checks.
            Assert.Same(Find<TextBox>("TextPassword"), focused);
            Assert.Equal(new Size(350, 70), Find<PictureBox>("ImageLogo").Image.Size);
        }

        [Fact]
        public void TrialGivesTrialUserAfterInfoBoxAndNoOemBesideTheTestHost()
        {
            Assert.Equal(DialogResult.OK, Drive(() => Click("ButtonTry")));
            Assert.Equal(new[] { "提示" }, boxes);
            Assert.Equal("免费试用", user.Type);
            // The window asks for an expiry within the minute before one year from now.
            Assert.InRange(user.Expire, DateTime.Now.AddYears(1).AddMinutes(-1), DateTime.Now.AddYears(1));
            // oem starts as a new empty OEM, so null shows the dialog assigned through the ref
            // parameter.
            Assert.Null(oem);
        }

        [Fact]
        public void CancelLeavesUserAndOemAsTheyWere()
        {
            UserType userBefore = user;
            OEM oemBefore = oem;
            Assert.Equal(DialogResult.Cancel, Drive(() => Click("ButtonCancel")));
            Assert.Empty(boxes);
            // Assert.Same compares references: a cancel must leave both ref arguments pointing at
            // the objects passed in.
            Assert.Same(userBefore, user);
            Assert.Same(oemBefore, oem);
        }

        [Fact]
        public void LinksOpenTheirUrlInTheBrowser()
        {
            // BROWSER names a temp script that appends its first argument to a .opened file, so
            // the opened URLs can be read back.
            String browser = Path.GetTempFileName(), opened = browser + ".opened";
            File.WriteAllText(browser, "echo \"$1\" >> " + opened + "\n");
            Environment.SetEnvironmentVariable("BROWSER", "sh " + browser);
            // OnLinkClicked is protected, so reflection raises LinkClicked as a real click would.
            MethodInfo clicked = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
            Drive(() =>
            {
                foreach (String name in new[] { "LinkLabelRegAccount", "LinkLabelChangePassword" })
                {
                    LinkLabel link = Find<LinkLabel>(name);
                    clicked.Invoke(link, new Object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                }
                Click("ButtonCancel");
            });
            // Launches run as separate processes; wait up to 50 × 200 ms = 10 s for both lines.
            for (Int32 i = 0; i < 50 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 2); i++)
                Thread.Sleep(200);
            // Sorted because the two launches may finish in either order.
            Assert.Equal(new[] { "http://www.quaravel.com/validate/reg.asp?softid=emailqunfa", "http://www.quaravel.com/validate/user.asp" },
                File.ReadAllLines(opened).OrderBy(l => l));
        }

        [Fact]
        public void LoginRefusedByTheServerEmptiesAndFocusesThePassword()
        {
            // Keep runs only after the error box closed, so it sees the password box emptied and
            // focused.
            Assert.Equal(DialogResult.Cancel, Drive(() => Login("alice", "secret"), Keep, () => Click("ButtonCancel")));
            Assert.Equal(new[] { "错误" }, boxes);
            Assert.Equal(String.Empty, password);
            Assert.Same(Find<TextBox>("TextPassword"), focused);
        }

        [Fact]
        public void EmptyFieldsGiveAnErrorAndFocusTheEmptyBox()
        {
            Control usernameFocus = null;
            // usernameFocus is read after the first error box closed, before the second attempt
            // with an empty password.
            Drive(() => Login("", "secret"), () => { usernameFocus = login.ActiveControl; Login("alice", ""); }, Keep, () => Click("ButtonCancel"));
            Assert.Equal(new[] { "错误", "错误" }, boxes);
            Assert.Same(Find<TextBox>("TextUsername"), usernameFocus);
            Assert.Same(Find<TextBox>("TextPassword"), focused);
        }

        [Fact]
        public void NoServerAnsweringGivesAnErrorAndKeepsThePassword()
        {
            // Port 1 on loopback normally refuses connections, so the request fails at once.
            Assert.Equal(DialogResult.Cancel, DriveThrough("http://127.0.0.1:1", () => Login("alice", "secret"), Keep, () => Click("ButtonCancel")));
            Assert.Equal(new[] { "错误" }, boxes);
            Assert.Equal("secret", password);
        }

        [Theory]
        [InlineData("<html>Service Unavailable</html>", new String[0])]
        [InlineData("2000-01-01 00:00:00", new[] { "提示" })]
        public void TimeServerAnswerGivesTheTimeBoxOnlyForADistantDateAndTheDialogStillOpens(String answer, String[] timeBoxes)
        {
            // Port 0 lets the system pick a free port, read back from LocalEndpoint.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            // Serves one connection only, with the given body over HTTP/1.0 and no length header,
            // ending the body by closing.
            server.BeginAcceptTcpClient(r =>
            {
                using (TcpClient client = server.EndAcceptTcpClient(r))
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream);
                    // Reads to the blank line that ends the request headers.
                    while (!String.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    Byte[] page = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\n" + answer);
                    stream.Write(page, 0, page.Length);
                }
            }, null);
            try
            {
                // The server stands in as the proxy, so the absolute URL the request names doesn't
                // matter to it.
                Assert.Equal(DialogResult.Cancel, DriveThrough("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port, () => Click("ButtonCancel")));
            }
            finally
            {
                server.Stop();
            }
            // Markup text gives no box; a date far from now gives one notice box.
            Assert.Equal(timeBoxes, boxes);
        }
    }
}
