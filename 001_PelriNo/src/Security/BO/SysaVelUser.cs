using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.Xpo;

namespace PelriNo.Security.BO
{
    /// <summary>
    /// A user of the program, named by the settings that are kept per user.
    /// </summary>
    public class SysaVelUser : SecuritySystemUser
    {
        public SysaVelUser(Session session) : base(session) { }
    }
}
