using System;
using DevExpress.ExpressApp.DC;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Settings of the GST audit file: Month months from FromDate, the month shown, one file for all
    /// months or one per month, and the GST group whose companies it covers (empty for this
    /// company).
    /// </summary>
    [DomainComponent]
    public class GenerateGAF : ISelectYearMonth
    {
        public GenerateGAF(Guid gstGroupId)
        {
            GSTGroupId = gstGroupId;
        }

        public Guid GSTGroupId { get; }

        public DateTime FromDate { get; set; }

        public int Month { get; set; }

        public YearMonth MonthSelection { get; set; }

        public bool PrintInOneFile { get; set; }

        public string CompanyName { get; set; }

        public int SupplyCount { get; set; }

        public int PurchaseCount { get; set; }

        public int LedgerCount { get; set; }
    }
}
