using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Win;

namespace PelriNo.Win
{
    /// <summary>The program's own application: its name, the modules of the parts in the build, and the user it works as.</summary>
    public class PelriNoWinApplication : WinApplication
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

        /// <summary>Logs the administrator on, creating the user and its administrative role in a new database.</summary>
        public void LogonAdministrator()
        {
            using (IObjectSpace objectSpace = CreateObjectSpace())
            {
                SecuritySystemUser user = objectSpace.GetObjects<SecuritySystemUser>().FirstOrDefault(u => u.UserName == AdminUserName);
                if (user == null)
                {
                    SecuritySystemRole role = objectSpace.CreateObject<SecuritySystemRole>();
                    role.Name = "Administrators";
                    role.IsAdministrative = true;
                    user = objectSpace.CreateObject<SecuritySystemUser>();
                    user.UserName = AdminUserName;
                    user.Roles.Add(role);
                    objectSpace.CommitChanges();
                }
                SecuritySystem.SetInstance(new SecurityStrategy { User = user, UserId = user.Oid, UserName = user.UserName });
            }
        }
    }
}
