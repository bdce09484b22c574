/*
 * Runs credit-limit checks in nested detail views of documents implementing IDebtorCreditControl,
 * and only when the advanced accounting module is enabled. On activation it records a saved
 * document's NetTotalAmount as PreviousNetTotalAmount, so an unchanged total can skip the
 * save-time check. A change to any tracked date property triggers CheckCreditLimit and opens a
 * modal CreditLimitViolation view. So does a change to Debtor, when the
 * CreditLimitCheckingAfterSelectCustomer setting is on. When confirmations are gathered for this
 * view's object space, a violation is added to that list instead of being shown.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using BS.Confirmation;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using DevExpress.ExpressApp.SystemModule;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Sales;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.BO;
using PelriNo.BO.SharedPart;


namespace PelriNo.Accounting.Controllers
{
    public class CreditLimitController : ViewController<DetailView>
    {
        /// <summary>
        /// XPO session cached in OnActivated and used by the ObjectChanged handler to read the
        /// system setting.
        /// </summary>
        private DevExpress.Xpo.Session session;
        /// <summary>
        /// Date passed to EvaluateCreditControl. It starts as AppData.WorkingDate when the
        /// controller is constructed and is replaced each time a tracked date property gets a
        /// non-null value.
        /// </summary>
        DateTime TransDate = AppData.WorkingDate;

        public CreditLimitController()
        {
            TargetObjectType = typeof(IDebtorCreditControl);
            TargetViewNesting = DevExpress.ExpressApp.Nesting.Nested;

        }

        protected override void OnDeactivated()
        {
            // Removing a handler that was never added leaves a standard event unchanged. This
            // covers the case where OnActivated skipped subscribing because the module was
            // disabled.
            ConfirmationHelper.Instance.CustomizeComfirmation -= Instance_CustomizeComfirmation;
            this.ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            base.OnDeactivated();
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The cast requires an XPObjectSpace; any other object space type would throw
            // InvalidCastException here.
            session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)ObjectSpace).Session;
            if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AdvancedAccountingModules, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.ERP))
            {
                ConfirmationHelper.Instance.CustomizeComfirmation += Instance_CustomizeComfirmation;
                this.ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
                IDebtorCreditControl debtorCreditControl = View.CurrentObject as IDebtorCreditControl;
                if (View.CurrentObject is SalesBaseObject)
                {
                    SalesBaseObject sales = View.CurrentObject as SalesBaseObject;
                    // Only a saved document gets its current total recorded as the baseline; no
                    // baseline is set here for a new document.
                    if (!sales.IsNew)
                        debtorCreditControl.PreviousNetTotalAmount = sales.NetTotalAmount;
                }
                else if (View.CurrentObject is ARDoc)
                {
                    ARDoc sales = View.CurrentObject as ARDoc;
                    if (!sales.IsNew)
                        debtorCreditControl.PreviousNetTotalAmount = sales.NetTotalAmount;
                }
            }
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // The setting is read on every change, so changing it takes effect without reopening
            // the view.
            bool isCheckAfterDebtorSelected = SystemData.GetSystemData<bool>(session, "CreditLimitCheckingAfterSelectCustomer", false);
            // Each of these property names is treated as the transaction date, whatever the
            // document type. The new value becomes TransDate before the check, so the evaluation
            // uses the date just entered.
            if ((e.PropertyName == "DocDate" || e.PropertyName == "QuotationDate" || e.PropertyName == "SalesOrderDate" || e.PropertyName == "DeliveryOrderDate" || e.PropertyName == "SalesInvoiceDate" || e.PropertyName == "CashSalesDate" || e.PropertyName == "DNDate") && e.NewValue != null)
            {
                TransDate = (DateTime)e.NewValue;
                CreditLimitViolation confirmation;
                // Passing isCreditRequired false lets a negative CreditRequired through. Passing
                // isCheckAfterDebtorSelected true bypasses the unchanged-total shortcut. Together
                // they make the check run after a date change even when the amount is the same.
                bool confirmationIsRequired = CheckCreditLimit(out confirmation, false, true);
                if (confirmationIsRequired)
                {
                    // For NeedPassword the violation's message is switched to the password wording
                    // before the view is built, so the dialog shows it.
                    if (confirmation.CreditControlAction == CreditControlAction.NeedPassword)
                        confirmation.UpdateActionToRequirePasswordMessage();
                    // The violation is shown read-only, in its own object space, in a modal window
                    // with a DialogController. Nothing in this handler cancels the edit that
                    // triggered it.
                    IObjectSpace objectSpace = Application.CreateObjectSpace();
                    DetailView view = Application.CreateDetailView(objectSpace, confirmation, false);
                    view.ViewEditMode = ViewEditMode.View;
                    DevExpress.ExpressApp.ShowViewParameters svp = new DevExpress.ExpressApp.ShowViewParameters(view)
                    {

                        TargetWindow = TargetWindow.NewModalWindow
                    };
                    DialogController dc = Application.CreateController<DialogController>();
                    svp.Controllers.Add(dc);
                    Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(Frame, null));
                }
            }
            // The debtor check is separate from the date check above. A single notification
            // carries one property name, so it triggers at most one of them.
            if (isCheckAfterDebtorSelected)
            {
                if (e.PropertyName == "Debtor" && e.NewValue != null)
                {
                    // Opening-balance documents skip the debtor check; the date check above has no
                    // such exclusion.
                    if (View.CurrentObject is IOpeningBalance)
                        return;
                    CreditLimitViolation confirmation;
                    bool confirmationIsRequired = CheckCreditLimit(out confirmation, false, true);
                    if (confirmationIsRequired)
                    {
                        if (confirmation.CreditControlAction == CreditControlAction.NeedPassword)
                            confirmation.UpdateActionToRequirePasswordMessage();
                        IObjectSpace objectSpace = Application.CreateObjectSpace();                        
                        DetailView view = Application.CreateDetailView(objectSpace, confirmation, false);
                        view.ViewEditMode = ViewEditMode.View;
                        DevExpress.ExpressApp.ShowViewParameters svp = new DevExpress.ExpressApp.ShowViewParameters(view)
                        {

                            TargetWindow = TargetWindow.NewModalWindow
                        };
                        DialogController dc = Application.CreateController<DialogController>();
                        svp.Controllers.Add(dc);
                        Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(Frame, null));
                    }
                }
            }
        }

        private void Instance_CustomizeComfirmation(object sender, ConfirmationEventArgs e)
        {
            // Only confirmation requests for this view's own object space are handled, so other
            // open views do not pick up this document's violation.
            if (e.ObjectSpace == View.ObjectSpace)
            {
                if (View.CurrentObject is IOpeningBalance)
                    return;
                // Documents that implement IPostToAccounting but are not set to post are skipped;
                // documents without that interface are always checked.
                if (View.CurrentObject is IPostToAccounting)
                    if (!(View.CurrentObject as IPostToAccounting).IsPostToAccounting)
                        return;
                CreditLimitViolation confirmation;
                // With the default arguments, a negative CreditRequired yields no violation, and
                // neither does a saved total equal to the required amount.
                bool confirmationIsRequired = CheckCreditLimit(out confirmation);
                if (confirmationIsRequired)
                {
                    e.Confirmations.Add(confirmation);
                }
            }
        }
        /// <summary>
        /// Returns false with confirmation null if there is no document or debtor, if
        /// isCreditRequired is set and CreditRequired is negative, if the document is cancelled, or
        /// if it is marked for deletion. Example of the shortcut: a saved non-CashSales document
        /// loaded with total 500 and still requiring 500 returns false, unless
        /// isCheckAfterDebtorSelected is set. A required amount of 0 never takes the shortcut.
        /// Otherwise a CreditLimitViolation is evaluated for TransDate with outstanding invoices
        /// loaded, and true is returned for any action except NoBlock.
        /// </summary>
        private bool CheckCreditLimit(out CreditLimitViolation confirmation, bool isCreditRequired = true, bool isCheckAfterDebtorSelected = false)
        {
            confirmation = null;
            IDebtorCreditControl debtorCreditControl = View.CurrentObject as IDebtorCreditControl;
            if (debtorCreditControl == null || debtorCreditControl.Debtor == null || (isCreditRequired && debtorCreditControl.CreditRequired < 0m) || debtorCreditControl.IsCancelled)
                return false;
            if (!(debtorCreditControl is CashSales) && (!isCheckAfterDebtorSelected && debtorCreditControl.PreviousNetTotalAmount == debtorCreditControl.CreditRequired && debtorCreditControl.CreditRequired!=0))
                return false;
            if (ObjectSpace.IsObjectToDelete(debtorCreditControl))
                return false;
            DevExpress.Xpo.Session session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)ObjectSpace).Session;
            confirmation = new CreditLimitViolation(Application, debtorCreditControl);
            confirmation.EvaluateCreditControl(session, TransDate);
            confirmation.GetOutstandingInv(session);
            // NoBlock means no confirmation is needed.
            if (confirmation.CreditControlAction == CreditControlAction.NoBlock)
                return false;
            return true;
        }
    }

}
