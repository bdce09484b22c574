/*
 * Prevents a sales or purchase document that has already been printed from being saved by a user
 * who lacks the matching permission. On each commit of the view's object space it reads the
 * current document's print count directly from the DocumentInfo table. If the count is above zero,
 * it checks the ModifyPrintedSalesTransaction or ModifyPrintedPurchaseTransaction operation
 * permission. If that permission is not granted, SecuritySystemExtender.VerifyPermission decides.
 * Only when that also returns false is the commit cancelled and an exception thrown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo.DB;
using PelriNo.Sys.Security;
using PelriNo.Security;

namespace PelriNo.Accounting.Controllers
{
    public class ModifyPrintedTransactionController : ViewController
    {

        public ModifyPrintedTransactionController()
        {
            TargetObjectType = typeof(PelriNo.Interfaces.IPrintedControl);
        }
        protected override void OnActivated()
        {
            ObjectSpace.Committing += new EventHandler<CancelEventArgs>(ObjectSpace_Committing);

            base.OnActivated();
        }

        void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            IObjectSpace objectSpace = (IObjectSpace)sender;
            DevExpress.Xpo.Session session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)objectSpace).Session;
            // A commit that deletes the current document skips the check, as does a commit that
            // arrives when the controller has no view.
            if (View == null || objectSpace.IsDeletedObject(View.CurrentObject)) return;
            PelriNo.Interfaces.IPrintedControl printedControl = View.CurrentObject as PelriNo.Interfaces.IPrintedControl;
            // A document without DocumentInfo is treated as never printed.
            if (printedControl != null && printedControl.DocumentInfo != null)
            {
                if (printedControl is PelriNo.BO.Sales.SalesBaseObject)
                {
                    PelriNo.BO.Sales.SalesBaseObject salesobj = View.CurrentObject as PelriNo.BO.Sales.SalesBaseObject;
                    // The count is read from the database with the document Id as a parameter, so
                    // the stored value decides. A null result skips the check.
                    object oCount = session.ExecuteScalar("select printcount from DocumentInfo where DocumentId = @p0", new QueryParameterCollection(new OperandValue(salesobj.Id)));
                    if (oCount != null)
                    {
                        string strCount = oCount.ToString();
                        // Converting through ToString before int.Parse accepts whatever numeric
                        // type the provider returns for the column.
                        int printcount = int.Parse(strCount);
                        if (printcount > 0)
                        {
                            // A granted permission lets the save go ahead with no prompt.
                            // VerifyPermission is consulted only when the permission is not
                            // granted, and only its false result blocks the save.
                            if (printedControl is PelriNo.BO.Sales.SalesBaseObject && !SecuritySystem.IsGranted(new OperationPermissionRequest("ModifyPrintedSalesTransaction")))
                            {
                                if(!SecuritySystemExtender.VerifyPermission("ModifyPrintedSalesTransaction", ObjectSpace, Application, Frame, "You’re not allowed to modify printed document.\r\nPermission is required."))
                                {
                                    // e.Cancel is set before the throw, so the commit is marked
                                    // cancelled as well as interrupted by the exception.
                                    e.Cancel = true;
                                    throw new UserFriendlyException("Printed documents are not allowed to be modify. Please check User's access right.");
                                }

                            }
                        }
                    }
                }
                else if (printedControl is PelriNo.BO.Purchase.PurchaseBaseObject)
                {
                    PelriNo.BO.Purchase.PurchaseBaseObject purchaseobj = View.CurrentObject as PelriNo.BO.Purchase.PurchaseBaseObject;
                    object oCount = session.ExecuteScalar("select printcount from DocumentInfo where DocumentId = @p0", new QueryParameterCollection(new OperandValue(purchaseobj.Id)));
                    if (oCount != null)
                    {
                        string strCount = oCount.ToString();
                        int printcount = int.Parse(strCount);
                        if (printcount > 0)
                        {
                            // Same rule as the sales branch, using the purchase permission name.
                            if (printedControl is PelriNo.BO.Purchase.PurchaseBaseObject && !SecuritySystem.IsGranted(new OperationPermissionRequest("ModifyPrintedPurchaseTransaction")))
                            {
                                if (!SecuritySystemExtender.VerifyPermission("ModifyPrintedPurchaseTransaction", ObjectSpace, Application, Frame, "You’re not allowed to modify printed document.\r\nPermission is required."))
                                {
                                    e.Cancel = true;
                                    throw new UserFriendlyException("Printed documents are not allowed to be modify. Please check User's access right.");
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
        }
    }
}
