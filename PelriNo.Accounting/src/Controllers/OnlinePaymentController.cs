/*
 * Adds a GeneratePaymentLink action to root views of ISupportOnlinePayment documents, and the
 * action is active only while the OnlinePayment module is enabled. When run on the one selected
 * document, it checks in order that the company is registered, that the registration is not an
 * IDbRegistration, that its type is Standard, that the database has cloud portal info, and that
 * the document's currency has an ISO code. The first failed check stops with a user-facing
 * message. Otherwise it builds an OnlinePaymentInfo from the merchant payment id and PayForCode,
 * generates the QR code and shows it in a modal dialog.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using PelriNo.BO;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Base;
using DevExpress.ExpressApp.SystemModule;
using PelriNo.Interfaces;
using PelriNo.Accounting.Providers;
using PelriNo.Accounting.BO;
using RestSharp;

namespace PelriNo.Accounting.Controllers
{
    public class OnlinePaymentController : ObjectViewController<ObjectView, ISupportOnlinePayment>
    {
        public OnlinePaymentController()
        {
            TargetViewNesting = Nesting.Root;
            ShowOnlinePaymentAction = new SimpleAction(this, "GeneratePaymentLink", PredefinedCategory.View)
            {
                SelectionDependencyType = SelectionDependencyType.RequireSingleObject,
                ImageName = "Sales_SI"
            };
            ShowOnlinePaymentAction.Execute += ShowOnlinePayment_Execute;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // This Active entry is keyed by its own reason, so other reasons can still turn the
            // action off on their own.
            ShowOnlinePaymentAction.Active["OnlinePaymentModule"] = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.OnlinePayment, ModuleType.AllVersion);
        }

        private void ShowOnlinePayment_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            if (GlobalData.CompanyRegInfo == null || !GlobalData.CompanyRegInfo.IsRegistered)
                throw new UserFriendlyException("Your database is not registered!");

            if (GlobalData.CompanyRegInfo is PelriNo.Sys.Interfaces.IDbRegistration)
                throw new UserFriendlyException("To register your database for web portal access, you have to upgrade your license to the QLS server first.");

            var info = GlobalData.CompanyRegInfo;
            if (info.Type != "Standard")
                throw new UserFriendlyException("You license does not support this feature! Please contact our sales team for more details.");

            // This cast needs an XPO object space. The connection string of its session names the
            // server and database used for the portal lookup.
            var session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)View.ObjectSpace).Session;
            
            // The HTTP request blocks this thread. A null result means the portal returned no
            // record with a DbCode.
            var cloudInfo = CloudPortalClient.GetDatabaseCloudPortalInfo(session.ConnectionString);
            if (cloudInfo == null)
            {
                throw new UserFriendlyException("You database is not registered with cloud portal access. Please contact our support team for more details.");
            }

            var document = ViewCurrentObject;
            if (string.IsNullOrEmpty(document.Currency.ISOCurrencyCode))
                throw new UserFriendlyException(string.Format("Please configure the ISO currency code for currency {0}.\r\nIf you are not sure, please refer to the link below:https://en.wikipedia.org/wiki/ISO_4217", document.Currency.CurrencyCode));
            OnlinePaymentInfo paymentInfo = new OnlinePaymentInfo(cloudInfo.MerchantPaymentId, document.PayForCode);
            paymentInfo.GenerateQrCode();
            // With SaveOnAccept set to false, accepting the dialog only closes it and does not
            // commit the object space.
            DetailView paymentInfoView = Application.CreateDetailView(ObjectSpace, paymentInfo, false);
            ShowViewParameters svp = new ShowViewParameters(paymentInfoView);
            svp.TargetWindow = TargetWindow.NewModalWindow;
            DialogController dc = Application.CreateController<DevExpress.ExpressApp.SystemModule.DialogController>();
            dc.SaveOnAccept = false;
            svp.Controllers.Add(dc);
            Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(Frame, ShowOnlinePaymentAction));
        }

        public SimpleAction ShowOnlinePaymentAction { get; }
    }
}
