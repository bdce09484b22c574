using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Core;
using PelriNo.Security.BO;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Win
{
    /// <summary>The program's own application: its name, the modules of the parts in the build, and the user it works as.</summary>
    public class PelriNoWinApplication : WinApplication, ISysaVelApplication
    {
        public const string AdminUserName = "Admin";

        public PelriNoWinApplication()
        {
            ApplicationName = "PelriNo";
            Title = "PelriNo";
            ConnectionString = "XpoProvider=InMemoryDataSet";
            Modules.Add(new PelriNo.Base.PelriNoModule());
            Modules.Add(new PelriNo.Maintenance.MaintModule());
            Modules.Add(new PelriNo.GL.GLModule());
            Modules.Add(new PelriNo.Base.Win.PelriNoWinModule());
            Modules.Add(new PelriNo.GL.Win.GLWinModule());
            Modules.Add(new PelriNo.GST.Win.GSTWinModule());
            Modules.Add(new PelriNo.Accounting.AccountingModule());
            Modules.Add(new PelriNo.AP.APModule());
        }

        /// <summary>Sizes a window's form, centred on the screen when asked.</summary>
        public void Resize(IFrameTemplate template, int width, int height, bool center)
        {
            if (!(template is Form form)) return;
            form.Size = new Size(width, height);
            if (center) form.StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>Asks the user a Yes/No/Cancel question in a message box.</summary>
        public ConfirmationResult AskConfirmation(string message)
        {
            switch (Messaging.DefaultMessaging.Show(message, Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes: return ConfirmationResult.Yes;
                case DialogResult.No: return ConfirmationResult.No;
                default: return ConfirmationResult.Cancel;
            }
        }

        /// <summary>Tells the user something in a message box.</summary>
        public void ShowInformation(string message) => Messaging.DefaultMessaging.Show(Title, message);

        /// <summary>Logs the administrator on, creating the user and its administrative role in a new database.</summary>
        public void LogonAdministrator()
        {
            using (IObjectSpace objectSpace = CreateObjectSpace())
            {
                SysaVelUser user = objectSpace.GetObjects<SysaVelUser>().FirstOrDefault(u => u.UserName == AdminUserName);
                if (user == null)
                {
                    SecuritySystemRole role = objectSpace.CreateObject<SecuritySystemRole>();
                    role.Name = "Administrators";
                    role.IsAdministrative = true;
                    user = objectSpace.CreateObject<SysaVelUser>();
                    user.UserName = AdminUserName;
                    user.Roles.Add(role);
                    objectSpace.CommitChanges();
                }
                SecuritySystem.SetInstance(new SecurityStrategy { User = user, UserId = user.Oid, UserName = user.UserName });
            }
        }
    }
}
