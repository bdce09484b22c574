using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using PelriNo.Sys;

namespace SYSAVEL.ERP.Reports.GL.Filters
{
    /// <summary>
    /// Summary of the ledger accounts in a date range, by default from the first day of the working month to the working date.
    /// </summary>
    [DomainComponent]
    public class SummaryLedgerAccountFilter
    {
        public SummaryLedgerAccountFilter(IObjectSpaceProvider objectSpaceProvider)
        {
            ObjectSpaceProvider = objectSpaceProvider;
            DateTo = GlobalData.AccountDate.CurrentWorkingDate;
            DateFrom = GlobalData.AccountDate.FirstDayOfCurrentMonth(DateTo);
        }

        public IObjectSpaceProvider ObjectSpaceProvider { get; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }
    }
}
