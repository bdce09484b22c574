/*
 * Adds a Deposit action to bill detail views that opens a modal dialog for matching the bill to
 * the supplier's outstanding deposits or unmatching it. On accept, it writes the chosen amounts
 * into each deposit's knockoff entries and reposts the bill to the GL. The action is hidden unless
 * the AP deposit module is enabled, and it is disabled in view mode and while the bill is unsaved.
 * After the first save of a new bill with standard-rated lines, the controller looks for
 * outstanding deposits and either offers to open the dialog or shows a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.SystemModule;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.Sys;
using PelriNo.BO.SharedPart;
using PelriNo.BO.Purchase;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Base;
using PelriNo.Helpers;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.DC;
using PelriNo.Common;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.AP.Controllers
{
    public class BillDepositViewController : ViewController<DetailView>
    {
        #region Properties
        protected SimpleAction _ActionDeposit;
        /// <summary>
        /// This key in the action's Enabled list stays false while the view's bill has not been
        /// saved.
        /// </summary>
        private const string DepositActionEnabledKey = "IsCurrentObjectNew";
        private APDepositInquiry _DepositInquiry;
        private bool _IsNewObject;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructor
        public BillDepositViewController()
        {
            TargetObjectType = typeof(Bills);

            //SimpleAction 
            _ActionDeposit = new SimpleAction(this, "Bill_Deposit", PredefinedCategory.View);
            _ActionDeposit.Caption = "Deposit";
            _ActionDeposit.ImageName = "BO_PV";
            // The action is available only for bills with a creditor and a positive net total; a
            // null NetTotalAmount counts as 0.
            _ActionDeposit.TargetObjectsCriteria = "Not IsNull(Creditor) And IsNull(NetTotalAmount,0) > 0";
            _ActionDeposit.Execute += _ActionDeposit_Execute;
        }
        #endregion

        #region Actions

        private void _ActionDeposit_Execute(Object sender, SimpleActionExecuteEventArgs e)
        {
            Bills currObj = (Bills)View.CurrentObject;
            IObjectSpace newos = Application.CreateObjectSpace();
            // A purchase invoice that shares the bill's key is preferred as the inquiry's source;
            // otherwise the bill itself is used.
            PurchaseInvoices purchaseInvoice = newos.GetObjectByKey<PurchaseInvoices>(currObj.Id);
            _DepositInquiry = newos.CreateObject<APDepositInquiry>();
            if (purchaseInvoice != null)
                _DepositInquiry.PurchaseInvoice = purchaseInvoice;
            else
                _DepositInquiry.Bill = currObj;

            var depositItems = new APDepositItems()
            {
                APDoc = currObj
            };
            depositItems.GetDepositItems(_DepositInquiry);
            e.ShowViewParameters.CreatedView = Application.CreateDetailView(newos, depositItems, false);
            e.ShowViewParameters.CreatedView.Caption = "Deposit";
            //添加DialogController统一OK、Cancel行为
            DialogController dc = Application.CreateController<DialogController>();
            // OK does not commit the dialog's object space. Saving happens in dc_Accepting,
            // through SaveDeposit in yet another object space.
            dc.SaveOnAccept = false;
            dc.Accepting += new EventHandler<DialogControllerAcceptingEventArgs>(dc_Accepting);
            dc.AcceptAction.ConfirmationMessage = "System will match/unmatch the invoice to the selected deposit(s). Do you want to continue?";
            dc.WindowTemplateChanged += new EventHandler(dc_WindowTemplateChanged);
            e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
            e.ShowViewParameters.Controllers.Add(dc);
        }

        protected override void OnViewControlsCreated()
        {
            _ActionDeposit.Enabled["DisableInViewMode"] = View.ViewEditMode != ViewEditMode.View;
            base.OnViewControlsCreated();
        }

        private void dc_Accepting(object sender, DialogControllerAcceptingEventArgs e)
        {
            // Nothing is saved when the inquiry returns no deposit items. Otherwise the bill's Id
            // and currency rate are read from the dialog's APDepositItems object.
            IList<APDepositOutstandingItem> depositItems = _DepositInquiry.GetDepositItems();
            if (depositItems.Count > 0)
            {
                APDoc APDoc = ((APDepositItems)e.AcceptActionArgs.CurrentObject).APDoc;
                SaveDeposit(APDoc.Id, depositItems, APDoc.CurrencyRate);
            }
        }

        /// <summary>
        /// For each deposit, the knockoff entry that points at the bill gets the taken amount as
        /// its payment. Entries left with a zero matched payment lose their matched data. The
        /// changes are committed first; the bill is then reloaded in the same object space, its
        /// knockoff values are re-read, it is reposted to the GL and the changes are committed
        /// again.
        /// </summary>
        protected void SaveDeposit(Guid billId, IList<APDepositOutstandingItem> depositItems, Decimal currencyRate)
        {
            IObjectSpace objectSpace = Application.CreateObjectSpace();

            foreach (APDepositOutstandingItem item in depositItems)
            {
                APDeposits apDepositForFX = objectSpace.GetObjectByKey<APDeposits>(item.Doc.Id);
                // SingleOrDefault allows at most one knockoff entry per deposit for this bill; a
                // second such entry throws.
                KnockoffDetailItem invoiceOfDeposit = apDepositForFX.APMatch.KnockoffItems
                                                                        .Where(o => o.PayFor.KnockoffRefId == billId)
                                                                        .SingleOrDefault();
                if (invoiceOfDeposit != null)
                {
                    invoiceOfDeposit.Payment = item.TakenAmt;

                    // The forex posting date is copied only when the rates differ and a date was
                    // given. For example, a bill rate of 4.20 against a deposit rate of 4.10
                    // copies it, while equal rates leave it alone.
                    if (currencyRate != item.Doc.CurrencyRate && item.ForexPostingDate != DateTime.MinValue)
                        invoiceOfDeposit.ForexPostingDate = item.ForexPostingDate;
                }

                if (invoiceOfDeposit != null && invoiceOfDeposit.MatchedData.Payment == 0)
                {
                    objectSpace.Delete(invoiceOfDeposit.MatchedData);
                    invoiceOfDeposit.MatchedData = null;
                }
            }
            objectSpace.CommitChanges();
            Bills currObj = objectSpace.GetObjectByKey<Bills>(billId);
            currObj.ReadKnockoffObjectValues();
            GLPostingHelper.PostDocToGL<Bills>(currObj.Session, currObj, true);
            objectSpace.CommitChanges();
        }

        void dc_WindowTemplateChanged(object sender, EventArgs e)
        {
            DialogController dc = (DialogController)sender;
            // The window is resized to 1000 by 400 only in applications that implement
            // ISysaVelApplication.
            if (Application is ISysaVelApplication)
            {
                ((Application as ISysaVelApplication))
                    .Resize(dc.Window.Template as DevExpress.ExpressApp.Templates.IFrameTemplate, 1000, 400, true);
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            _IsNewObject = View.ObjectSpace.IsNewObject(View.CurrentObject);

            // The action stays disabled while the view's bill has not been saved yet.
            _ActionDeposit.Enabled.SetItemValue(DepositActionEnabledKey, !_IsNewObject);
            ObjectSpace.Committed += new EventHandler(ObjectSpace_Committed);
        }
        protected override void UpdateActionActivity(ActionBase action)
        {
            base.UpdateActionActivity(action);
            // Active, unlike Enabled, hides the action. It is re-evaluated on every activity
            // update from the AP_Deposit customise module flag.
            if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.AP_Deposit, ModuleType.Customise))
                _ActionDeposit.Active.SetItemValue("IsModuleEnabled", true);
            else
                _ActionDeposit.Active.SetItemValue("IsModuleEnabled", false);
        }

        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            // The key is removed on every commit, so a bill that was already saved when the view
            // opened keeps the action enabled. Only a bill that was new re-checks its state below.
            _ActionDeposit.Enabled.RemoveItem(DepositActionEnabledKey);
            if (_IsNewObject)
            {
                _IsNewObject = View.ObjectSpace.IsNewObject(View.CurrentObject);
                _ActionDeposit.Enabled.SetItemValue(DepositActionEnabledKey, !_IsNewObject);
                if (!_IsNewObject)
                {
                    Bills viewObj = View.CurrentObject as Bills;
                    // Only lines whose tax code is TX count. TX lines of 100 and 40 plus a line
                    // with another tax code sum to 140 and continue; a bill with no TX lines stops
                    // here without any prompt.
                    decimal standardRatedNetAmount = viewObj.Details.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == TaxDescription.TX).Sum(o => o.NetAmount);
                    if (standardRatedNetAmount == 0)
                        return;

                    IObjectSpace os = Application.CreateObjectSpace();
                    if (os.IsDisposedObject(viewObj))
                        return;
                    _DepositInquiry = os.CreateObject<APDepositInquiry>();
                    _DepositInquiry.Bill = viewObj;
                    // ReloadData fills OutstandingItems for the bill, and a prompt or message
                    // follows only when that list is not empty.
                    _DepositInquiry.ReloadData();

                    if (_DepositInquiry.OutstandingItems.Count > 0)
                    {
                        if (Application is ISysaVelApplication)
                        {
                            // In a confirming application, a Yes answer runs the Deposit action as
                            // if it were clicked, which opens the same dialog. Other applications
                            // show a text in the view's Message item, but only when the object
                            // implements INotifyMessage and that item exists.
                            if (((ISysaVelApplication)Application)
                                .AskConfirmation("There is outstanding deposit(s) for this supplier. Do you want to match the deposit(s) for this bill?") == ConfirmationResult.Yes)
                                _ActionDeposit.DoExecute();
                        }
                        else
                        {
                            if (View.CurrentObject is INotifyMessage)
                            {
                                INotifyMessage notify = View.CurrentObject as INotifyMessage;
                                DevExpress.ExpressApp.Editors.IAppearanceVisibility editorMessage = View.FindItem("Message") as DevExpress.ExpressApp.Editors.IAppearanceVisibility;
                                if (editorMessage != null)
                                {
                                    notify.Message = "There is outstanding deposit(s) for this supplier.You can match them by clicking 'Deposit' in this screen.";
                                    editorMessage.Visibility = ViewItemVisibility.Show;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            ObjectSpace.Committed -= ObjectSpace_Committed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
