using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using PelriNo.Sys.Security;

namespace PelriNo.Security
{
    /// <summary>
    /// Lets another user, who gives his name and password, grant a permission that the logged-on
    /// user lacks, for one action only.
    /// </summary>
    public static class SecuritySystemExtender
    {
        /// <summary>
        /// Throws unless the named user exists, the password is his and he holds the permission.
        /// </summary>
        public static void Demand(IObjectSpace objectSpace, string userName, string password, IPermissionRequest permissionRequest)
        {
            SecuritySystemUser user = objectSpace.FindObject<SecuritySystemUser>(new BinaryOperator("UserName", userName));
            if (user == null || !user.ComparePassword(password))
                throw new UserFriendlyException("The user name or password is not valid.");
            if (!user.IsGranted(permissionRequest))
                throw new UserFriendlyException(string.Format("The user {0} does not have the permission.", userName));
        }

        /// <summary>
        /// Shows the message in a modal window asking for the name and password of a user who holds
        /// the operation. True only when such a user was given and accepted.
        /// </summary>
        public static bool VerifyPermission(string operation, IObjectSpace objectSpace, XafApplication application, Frame frame, string message)
        {
            bool verified = false;
            PermissionVerification verification = new PermissionVerification { Message = message };
            DetailView view = application.CreateDetailView(application.CreateObjectSpace(), verification, false);
            DialogController dc = application.CreateController<DialogController>();
            dc.Accepting += (s, e) =>
            {
                Demand(objectSpace, verification.UserName, verification.Password, new OperationPermissionRequest(operation));
                verified = true;
            };
            ShowViewParameters svp = new ShowViewParameters(view) { TargetWindow = TargetWindow.NewModalWindow };
            svp.Controllers.Add(dc);
            application.ShowViewStrategy.ShowView(svp, new ShowViewSource(frame, null));
            return verified;
        }
    }
}
