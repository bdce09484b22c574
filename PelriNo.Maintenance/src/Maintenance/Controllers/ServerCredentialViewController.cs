/*
 * Adds a main-window action that opens a popup for a new ServerCredentialSetting in a fresh object
 * space. SaveOnAccept is off, so accepting does not commit that object space. Instead, accepting
 * calls SetServerCredential on the setting object. The popup window is resized when the
 * application implements ISysaVelApplication.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Xpo;

namespace PelriNo.Maintenance.Controllers
{
    public class ServerCredentialViewController : WindowController
    {
        private PopupWindowShowAction _ActionServerCredential;

        public ServerCredentialViewController()
        {
            TargetWindowType = WindowType.Main;
            _ActionServerCredential = new PopupWindowShowAction(this, "Server Credential Setting", PredefinedCategory.View) { Caption = "Update Server Credential", ImageName = "ServerMode" };
            _ActionServerCredential.CustomizePopupWindowParams += _ActionServerCredential_CustomizePopupWindowParams;
        }

        private void _ActionServerCredential_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
        {
            // The cast requires an XPO object space, because the setting is constructed directly
            // on its Session.
            XPObjectSpace objectSpace = (XPObjectSpace)Application.CreateObjectSpace();
            BO.Maint.ServerCredentialSetting setting = new BO.Maint.ServerCredentialSetting(objectSpace.Session);
            e.View = Application.CreateDetailView(objectSpace, setting, false);
            e.DialogController.SaveOnAccept = false;
            e.DialogController.Accepting += delegate (object s, DialogControllerAcceptingEventArgs evt)
            {
                setting.SetServerCredential();
            };

            e.DialogController.WindowTemplateChanged += delegate (object s, EventArgs evt)
            {
                DialogController dlc = (DialogController)s;
                // The sender is the popup's DialogController, so its Window.Template is the one
                // resized, using 670 and 300.
                if (Application is Sys.Interfaces.ISysaVelApplication) (Application as Sys.Interfaces.ISysaVelApplication).Resize(dlc.Window.Template, 670, 300, false);
            };
        }
    }
}
