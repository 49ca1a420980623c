/*
 * Runs the login dialog: on construction it checks the local clock against a server time and, if
 * off by a day or more, resets it, then loads a skin, the remembered username and optional OEM
 * branding. A trial button or a successful server login fills TempLoginUser and closes the form
 * with OK, and the ShowDialog overload hands that user and TempOEM back only in that case. A login
 * reply is a '|'-separated string whose fields decide acceptance, user type and expiry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MailSend.Other.Type.Setting;
using MailSend.Other.Func;

namespace MailSend.AppLogin
{
    public partial class TAppLogin : Form
    {
        private OEM TempOEM;
        private UserType TempLoginUser;

        public TAppLogin()
        {
            // A query string built from Time.TimestampStr is appended to the URL; an empty or
            // unparseable reply skips the clock check.
            String servertime = NetWork.GetUrlText("http://www.quaravel.com/validate/servertime.asp?" + Time.TimestampStr());
            DateTime st;
            if (!CharVal.NullOrEmpty(servertime) && DateTime.TryParse(servertime, out st))
            {
                Int64 timeDiff = Math.Abs((st - DateTime.Now).Ticks);
                // Ticks are 100 ns, so dividing by 10,000,000 gives seconds; e.g. a local clock
                // two days ahead gives 172800 s, which reaches the 86400 s threshold.
                if (timeDiff / 10000000 >= 60 * 60 * 24)
                {
                    MsgBox.ShowInfoBox("软件检测到您的系统时间异常。\n这可能会造成您使用软件时发生未知错误，造成软件无法正常使用。\n点击确定后软件将自动帮助你校对系统时间。\n若360等杀毒软件拦截，请允许操作，以便软件可以正常使用！！！");
                    Time.SetDate(st);
                }
            }

            InitializeComponent();
            skinEngine.SkinFile = Application.StartupPath + @"\Data\Skin\Skin.ssk";
            TextUsername.Text = Reg.GetReg("username");
            TempOEM = new OEM();
            TempLoginUser = new UserType();
            // If the OEM file fails to load, TempOEM becomes null and the designer's logo and link
            // targets stay in place; that null is what callers receive.
            if (!TempOEM.LoadFile(Application.StartupPath + @"\Data\Setting\SetOEM.oem"))
                TempOEM = null;
            else
            {
                ImageLogo.Image = TempOEM.GetImage("loginpic");
                LinkLabelRegAccount.Tag = TempOEM.GetStr("regurl");
                LinkLabelChangePassword.Tag = TempOEM.GetStr("modifyuser");
            }
        }

        /// <summary>
        /// LoginUser and OEM are left untouched unless the dialog ends with OK; OEM may come back
        /// null.
        /// </summary>
        public DialogResult ShowDialog(ref UserType LoginUser, ref OEM OEM)
        {
            DialogResult res = this.ShowDialog();
            if (res == DialogResult.OK)
            {
                LoginUser = TempLoginUser;
                OEM = TempOEM;
            }
            return res;
        }

        /// <summary>
        /// Fills a fixed trial user valid for one year from now and closes with OK, without
        /// contacting the server.
        /// </summary>
        private void ButtonTry_Click(object sender, EventArgs e)
        {
            MsgBox.ShowInfoBox("免费试用时软件只可以“连续发送10封邮件”\n若想无限制使用请联系客服购买。");
            TempLoginUser.Username = "免费试用用户";
            TempLoginUser.Password = "lormerel.com";
            TempLoginUser.Type = "免费试用";
            TempLoginUser.Expire = DateTime.Now.AddYears(1);
            this.DialogResult = DialogResult.OK;
        }

        private void ButtonLogin_Click(object sender, EventArgs e)
        {
            if (TextUsername.Text == String.Empty)
            {
                MsgBox.ShowErrorBox("您必须输入用户名");
                TextUsername.Focus();
                return;
            }
            else if (TextPassword.Text == String.Empty)
            {
                MsgBox.ShowErrorBox("您必须输入密码");
                TextPassword.Focus();
                return;
            }

            // Both fields are URL-escaped so characters such as '&' or spaces cannot break the
            // query.
            String loginString = String.Format("http://www.quaravel.com/validate/update.asp?username={0}&password={1}&softid=emailqunfa", Uri.EscapeDataString(TextUsername.Text), Uri.EscapeDataString(TextPassword.Text));
            try
            {
                String res = NetWork.GetUrlText(loginString);
                if ((res != null) && (res != String.Empty))
                {
                    string[] values = res.Split('|');
                    // Field 0 equal to "1" marks accepted credentials; anything else is treated as
                    // a wrong username or password.
                    if (values[0] == "1")
                    {
                        // Field 2 is the account's expiry date; a date not after now rejects the
                        // login.
                        if (Convert.ToDateTime(values[2]) > DateTime.Now)
                        {
                            // Field 3 equal to "0", or a DateTimeDiff between fields 3 and 4 above
                            // 100, lets the login through; otherwise it is reported as the account
                            // being in use elsewhere.
                            if (values[3] == "0" || Datetime.DateTimeDiff(Convert.ToDateTime(values[3]), Convert.ToDateTime(values[4])) > 100)
                            {
                                TempLoginUser.Username = TextUsername.Text;
                                TempLoginUser.Password = TextPassword.Text;
                                TempLoginUser.Type = values[1] == "1" ? "收费用户" : "普通用户";
                                // Only paid users (field 1 equal to "1") get the server's expiry;
                                // others get one year from now.
                                TempLoginUser.Expire = values[1] == "1" ? Convert.ToDateTime(values[2]) : DateTime.Now.AddYears(1);
                                if (TempLoginUser.Type == "普通用户")
                                {
                                    MsgBox.ShowInfoBox("普通账号只可以“连续发送10封邮件”\n若想无限制使用请联系客服购买。");
                                }
                                // The username is saved only after a successful login, so the
                                // constructor can prefill it next time.
                                Reg.SaveReg("username", TextUsername.Text);
                                this.DialogResult = DialogResult.OK;
                            }
                            else
                            {
                                MsgBox.ShowErrorBox("同一帐号同一时间只能一人登录！\n如果您上次异常退出程序，请1-2分钟后尝试重新登录。");
                            }
                        }
                        else
                        {
                            MsgBox.ShowErrorBox("您的账号使用时间已到，请联系客服续费。");
                            TextPassword.Text = "";
                            TextUsername.Focus();
                            TextUsername.SelectAll();
                        }
                    }
                    else
                    {
                        MsgBox.ShowErrorBox("账号或密码错误");
                        TextPassword.Text = "";
                        TextPassword.Focus();
                    }
                }
                else
                {
                    MsgBox.ShowErrorBox("连接登录服务器错误，请稍后再试");
                }
            }
            catch
            {
                MsgBox.ShowErrorBox("程序出现致命错误。请重新安装程序。");
                Environment.Exit(0);
            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void LinkLabel_Clicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens whatever the Tag holds, which the constructor may have replaced with OEM
            // values.
            NetWork.OpenLink(((LinkLabel)sender).Tag);
        }

        private void TAppLogin_Shown(object sender, EventArgs e)
        {
            // When a remembered username was prefilled, focus goes straight to the password box.
            if ((TextUsername.Text != null) && (TextUsername.Text != String.Empty))
                TextPassword.Focus();
            else
                TextUsername.Focus();
        }
    }

}
