/*
 * Subclasses the shared bank-reconciliation data-item list controller for the Windows client and
 * replaces only how a chosen item is opened, looking up documents through DocumentHelper and
 * ViewHelper.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using System;
using PelriNo.GL.BO;
using PelriNo.Sys.Helpers;
using PelriNo.Helpers;

namespace PelriNo.GL.Win.Controllers
{
    public class WinBankReconDataItemListViewController : PelriNo.GL.Controllers.BankReconDataItemListViewController
    {
        /// <summary>
        /// Opens the posted document when DocumentId resolves to a known document type; otherwise
        /// opens a new opening-balance entry in a fresh object space.
        /// </summary>
        protected override void ProcessCurrent(BankReconDataItem dataItem)
        {
            string key = dataItem.DocumentId.ToString();
            // The lookup key is the DocumentId in string form; a null type means that key maps to
            // no known document type.
            Type type = DocumentHelper.GetDocumentTypeByKey(key);
            if (type != null)
                ViewHelper.ShowDocumentByKey(dataItem.DocumentId);
            else
            {
                IObjectSpace os = Application.CreateObjectSpace();
                PelriNo.BO.GL.BankReconciliationOB obj = new PelriNo.BO.GL.BankReconciliationOB(((XPObjectSpace)os).Session);
                // The account is fetched again by Id so that it belongs to the new object space
                // and not the list's. An item with no account leaves it unset.
                if (dataItem.GLAccount != null)
                    obj.GLAccount = os.GetObjectByKey<PelriNo.BO.GL.GLAccount>(dataItem.GLAccount.Id);
                ShowViewParameters svp = new ShowViewParameters();
                // Nothing is saved here. The new entry exists only in the fresh object space that
                // this detail view receives.
                svp.CreatedView = Application.CreateDetailView(os, obj, true);
                Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
            }
        }
    }
}
