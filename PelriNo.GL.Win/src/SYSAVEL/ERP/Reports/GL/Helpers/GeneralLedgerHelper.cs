using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using PelriNo.BO.Posting;
using PelriNo.Sys;

namespace SYSAVEL.ERP.Reports.GL.Helpers
{
    /// <summary>
    /// Opens the general ledger of a GL account: its transactions posted in the date range.
    /// </summary>
    public static class GeneralLedgerHelper
    {
        /// <summary>
        /// The account is given by its code, or by its full name ("code: description").
        /// </summary>
        public static void ZoomInLedger(string account, DateTime dateFrom, DateTime dateTo, bool modal)
        {
            int nameStart = account.IndexOf(": ", StringComparison.Ordinal);
            string accountCode = nameStart < 0 ? account : account.Substring(0, nameStart);
            var application = GlobalData.Application;
            var objectSpace = application.CreateObjectSpace();
            var collectionSource = new CollectionSource(objectSpace, typeof(GLTransaction));
            collectionSource.SetCriteria("Ledger", CriteriaOperator.Parse("GLAccount.GLAccountCode = ? And PostingDate >= ? And PostingDate < ?", accountCode, dateFrom.Date, dateTo.Date.AddDays(1)).ToString());
            var listView = application.CreateListView(application.GetListViewId(typeof(GLTransaction)), collectionSource, false);
            var parameters = new ShowViewParameters(listView) { TargetWindow = modal ? TargetWindow.NewModalWindow : TargetWindow.NewWindow };
            application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(null, null));
        }
    }
}
