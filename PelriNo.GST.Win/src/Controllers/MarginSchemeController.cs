/*
 * Two XAF controllers for tax entry. MarginSchemeController works on list views of IMarginScheme
 * rows. When a row's tax code changes to a margin-scheme tax class, it switches the parent
 * document to tax inclusive. It also wires the MSUnitCost column's button to a modal
 * purchase-history dialog, and on accept it copies the chosen unit price and reference ID back
 * into the focused row. RecoverBadDebtKnockoffItemsViewControllerV2 hooks the commit of
 * payment-owner detail views and hands it to BadDebtRecoveryService, which may cancel it through
 * the passed event args.
 */
using System;


using System.Windows.Forms;

using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp;



using DevExpress.ExpressApp.Win.Core;
using DevExpress.ExpressApp.Xpo;
using PelriNo.GST.BO;
using PelriNo.BO;
using PelriNo.BO.GST;
using PelriNo.BO.Stock;
using PelriNo.Common;


using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.ExpressApp.SystemModule;
using SYSAVEL.ERP.Sys.Plugin.Base;
using ListView = DevExpress.ExpressApp.ListView;




namespace PelriNo.GST.Win.Controllers
{
	public class MarginSchemeController: ViewController<ListView>
	{
        /// <summary>
        /// History object shown by the most recently opened dialog; the Accepting handler reads its
        /// selection from here, so opening the dialog again replaces it.
        /// </summary>
        private MarginSchemePurchaseHistory _marginSchemePurchaseHistory;
		public MarginSchemeController()
		{
			// Restricts activation to list views whose object type is IMarginScheme or derives
			// from it.
			base.TargetObjectType = typeof(PelriNo.BO.IMarginScheme);


		}

        protected override void OnActivated()
        {
            // Subscribed here and removed in OnDeactivated, so only tax code edits made while this
            // view is active are seen.
            ObjectSpace.ObjectChanged += new EventHandler<DevExpress.ExpressApp.ObjectChangedEventArgs>(ObjectSpace_ObjectChanged);
            base.OnActivated();
        }

        private void ObjectSpace_ObjectChanged(object sender, DevExpress.ExpressApp.ObjectChangedEventArgs e)
        {
            // Any other property change is ignored.
            if (e.PropertyName == "TaxCode")
            {
                TaxCodes tc = e.NewValue as TaxCodes;
                // A cleared tax code or one of another class leaves the document as it is; this
                // handler only ever sets IsTaxInclusive to true and never clears it.
                if (tc != null && tc.TaxClass == TaxClass.MarginScheme)
                {
                    // Works on the focused row of the list rather than on e.Object.
                    if (View.CurrentObject is PelriNo.BO.ITaxableAccountDetailItem)
                    {
                        var detail = View.CurrentObject as PelriNo.BO.ITaxableAccountDetailItem;
                        // Looks the member up through XAF type info on the parent document's
                        // runtime type, so any document type with an IsTaxInclusive member is
                        // handled and types without it are skipped.
                        DevExpress.ExpressApp.DC.ITypeInfo typeInfo = DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(detail.Doc.GetType());
                        var memberIsTaxInclusive = typeInfo.FindMember("IsTaxInclusive");
                        if (memberIsTaxInclusive != null)
                        {
                            bool isTaxInclusive = (bool)memberIsTaxInclusive.GetValue(detail.Doc);
                            // The message appears only when the flag actually flips; a document
                            // that is already tax inclusive stays silent.
                            if (!isTaxInclusive)
                            {
                                memberIsTaxInclusive.SetValue(detail.Doc, true);
                                DevExpress.ExpressApp.Win.Core.Messaging.DefaultMessaging.Show("Configure Tax Class", "This tax class is associate with tax inclusive.\nTax inclusive has been automatically checked.");
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            ObjectSpace.ObjectChanged -= new EventHandler<DevExpress.ExpressApp.ObjectChangedEventArgs>(ObjectSpace_ObjectChanged);
        
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            // Only grid list editors get the button hook and the column hiding.
            if (View.Editor is GridListEditor)
            {
                GridListEditor editor = (View.Editor as GridListEditor);

                // If the grid control does not exist yet, subscribing is deferred to
                // ControlsCreated, because GridView columns are only available once the control is
                // built.
                if (editor.Control != null)
                {
                    SubscribeEvents(editor.GridView);
                }
                else
                {
                    editor.ControlsCreated += delegate(object o, EventArgs e)
                    {
                        SubscribeEvents(editor.GridView);
                    };
                }
            }

            // When the MarginScheme module check fails, the MSUnitCost column is hidden, but its
            // button handler stays subscribed.
            if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue.MarginScheme, ModuleType.Dev))
            {
                HideUnitCost();
            }
        }

        private void HideUnitCost()
        {
            GridListEditor xafGridListEditor = View.Editor as GridListEditor;
            GridColumn gridColumn = xafGridListEditor.GridView.Columns["MSUnitCost"];
            if (gridColumn != null)
                gridColumn.Visible = false;
        }


        private void SubscribeEvents(GridView xafGridView)
        {
            // Nothing is wired if the column is absent or its in-place editor is not a button
            // edit.
            GridColumn gridColumn = xafGridView.Columns["MSUnitCost"];
            if (gridColumn != null)
            {
                RepositoryItemButtonEdit button = gridColumn.ColumnEdit as RepositoryItemButtonEdit;
                if (button != null)
                {
                    button.ButtonClick += new ButtonPressedEventHandler(Button_Click);
                }
            }
        }

        private void Button_Click(object sender, ButtonPressedEventArgs e)
        {
            // The row must implement both interfaces and must also have a tax code and a stock;
            // otherwise the click does nothing.
            if (View.CurrentObject is PelriNo.BO.ITaxableAccountDetailItem && View.CurrentObject is PelriNo.BO.IStockTransactionItem)
            {
                var detail = View.CurrentObject as PelriNo.BO.ITaxableAccountDetailItem;
                if (detail.TaxCode != null)
                {
                    Stocks stock = (View.CurrentObject as IStockTransactionItem).Stock;
                    if (stock == null)
                        return;

                    XPObjectSpace _os = null;

                    XafApplication app = this.Application;
                    // The dialog uses its own object space, so objects loaded for the history do
                    // not join the list's object space.
                    _os = (XPObjectSpace)app.CreateObjectSpace();
                    // The row's current MSReferenceID is passed together with the stock Id, and
                    // dialogCotnroller_Accepting overwrites it on each accepted pick.
                    Guid transactionID = (View.CurrentObject as IMarginScheme).MSReferenceID;
                    _marginSchemePurchaseHistory = MarginSchemePurchaseHistory.GetInstance(_os.Session, stock.Id, transactionID);


                    ShowViewParameters svp = new ShowViewParameters();
                    svp.CreatedView = this.Application.CreateDetailView(_os, _marginSchemePurchaseHistory, true);


                    svp.TargetWindow = TargetWindow.NewModalWindow;
                    DialogController dc = app.CreateController<DialogController>();
                    // With SaveOnAccept off, accepting commits nothing in the dialog's object
                    // space; the result reaches the list only through the Accepting handler.
                    dc.SaveOnAccept = false;
                    dc.Accepting += new EventHandler<DialogControllerAcceptingEventArgs>(dialogCotnroller_Accepting);

                    // Resizing waits for the window template to exist; it happens only when the
                    // application implements ISysaVelApplication.
                    dc.WindowTemplateChanged += new EventHandler(dialogCotnroller_WindowTemplateChanged);
                    svp.Controllers.Add(dc);
                    app.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
                }
            }
        }

        private void dialogCotnroller_WindowTemplateChanged(object sender, EventArgs e)
        {
            ISysaVelApplication app = this.Application as ISysaVelApplication;

            if (app != null)
            {
                DialogController dc = (DialogController)sender;
                app.Resize(dc.Window.Template, 800, 600, true);
            }
        }


        private void dialogCotnroller_Accepting(object sender, DialogControllerAcceptingEventArgs e)
        {
            // With no selection the row is left unchanged, and since Accepting is not cancelled
            // the dialog still closes.
            MarginSchemePurchaseHistoryItem item = _marginSchemePurchaseHistory.GetSelectedItem();

            if (item != null)
            {
                ITaxableAccountDetailItem detail = View.CurrentObject as ITaxableAccountDetailItem;

                // Members are looked up on the list's object type, and each is skipped on its own
                // if missing, so a row type may receive only one of the two values.
                ITypeInfo typeInfo = View.ObjectTypeInfo;
                var memberUnitPrice = typeInfo.FindMember("MSUnitCost");

                if (memberUnitPrice != null)
                {
                    memberUnitPrice.SetValue(detail, item.UnitPrice);
                }


                var memberTransactionId = typeInfo.FindMember("MSReferenceID");
                if (memberTransactionId != null)
                {
                    memberTransactionId.SetValue(detail, item.TransactionId);
                }
            }

        }

    }

    /// <summary>
    /// Targets detail views of IPaymentOwner objects; the Committing hook is added on activation
    /// and removed on deactivation.
    /// </summary>
    public class RecoverBadDebtKnockoffItemsViewControllerV2 : ViewController<DetailView>
	{
        public RecoverBadDebtKnockoffItemsViewControllerV2()
		{
            this.TargetObjectType = typeof(PelriNo.Interfaces.IPaymentOwner);
		}

        protected override void OnDeactivated()
        {
            base.ObjectSpace.Committing -= new EventHandler<System.ComponentModel.CancelEventArgs>(ObjectSpace_Committing);
            base.OnDeactivated();

        }

        protected override void OnActivated()
        {
            base.ObjectSpace.Committing += new EventHandler<System.ComponentModel.CancelEventArgs>(ObjectSpace_Committing);
            base.OnActivated();
        }

        private void ObjectSpace_Committing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PelriNo.Interfaces.IPaymentOwner objectOwner = View.CurrentObject as PelriNo.Interfaces.IPaymentOwner;
            // Validation runs only when knockoff items exist and the payment has a document.
            if (objectOwner != null && objectOwner.KnockoffItems != null)
            {
                if (objectOwner.Payment.Doc != null)
                {
                    // The recovery service is looked up in the same frame; if it is not there, the
                    // commit goes ahead without validation.
                    var controller = Frame.GetController<PelriNo.GST.Controllers.BadDebtRecoveryService>();
                    controller?.ValidateBadDebtRecover(objectOwner, e);
                }
            }
        }
	}
}
