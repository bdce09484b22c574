/*
 * Shows the program's message boxes. The shorter overloads fill in a caption of the product name,
 * the OK button alone and no icon where these are not given. Every overload ends in the
 * five-argument Show, which passes text, caption, buttons and icon to the XAF default messaging
 * and returns the result it gives.
 */
using System.Windows.Forms;

namespace SYSAVEL.ERP.Win
{
    /// <summary>
    /// The program's message box, captioned with the program's name unless a caption is given;
    /// shown through the application's messaging.
    /// </summary>
    public static class SysaVelMessageBox
    {
        public static DialogResult Show(string text)
        {
            // Application here is the Windows Forms class, so the caption is the running program's
            // product name.
            return Show(text, Application.ProductName);
        }

        public static DialogResult Show(string text, MessageBoxIcon icon)
        {
            return Show(text, Application.ProductName, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxIcon icon)
        {
            return Show(text, caption, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // All other overloads reach this one, so a change here affects every message shown.
            return DevExpress.ExpressApp.Win.Core.Messaging.DefaultMessaging.Show(text, caption, buttons, icon);
        }
    }
}
