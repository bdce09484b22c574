using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;

namespace PelriNo.Security
{
    /// <summary>
    /// Non-persistent form of SecuritySystemExtender.VerifyPermission: the message, and the name
    /// and password of the user who grants the permission.
    /// </summary>
    [DomainComponent]
    [XafDisplayName("Permission Required")]
    public class PermissionVerification
    {
        [EditorAlias("SysaVelLabelPropertyEditor")]
        public string Message { get; set; }

        public string UserName { get; set; }

        [ModelDefault("IsPassword", "True")]
        public string Password { get; set; }
    }
}
