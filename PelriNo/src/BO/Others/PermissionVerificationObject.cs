/*
 * A non-persistent dialog model that collects a user name and a masked password to confirm
 * permission for an action, with a red bold message shown above the fields.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System.Drawing;

namespace PelriNo.BO.Others
{
    [DomainComponent, XafDisplayName("Verification")]
    public class PermissionVerificationObject : IDefaultEditMode
    {
        public PermissionVerificationObject()
        {

        }

        /// <summary>
        /// Required only when validation runs in the DialogOK context, so the dialog cannot be
        /// accepted with an empty name; Password has no such rule.
        /// </summary>
        [RuleRequiredField(TargetContextIDs = "DialogOK")]
        public string Username { get; set; }

        [ModelDefault("IsPassword", "True")]
        public string Password { get; set; }

        /// <summary>
        /// This default prompt is shown unless a caller assigns other text.
        /// </summary>
        string _Message = "Permission is required for this action.";

        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("Message", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
    }
}
