/*
 * Modal boxes with a single OK button: information under the caption 提示 (notice), errors under 错误
 * (error).
 */
using System;
using System.Windows.Forms;

namespace MailSend.Other.Func
{
    public static class MsgBox
    {
        public static void ShowInfoBox(String text)
        {
            MessageBox.Show(text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowErrorBox(String text)
        {
            MessageBox.Show(text, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
