using System;
using DevExpress.ExpressApp.DC;

namespace SYSAVEL.ERP.Reports.GL.BO
{
    /// <summary>
    /// One GL account's debit and credit in one column (Category) of the monthly trial balance:
    /// OPENING, a month (Jan to Dec) or YEAR-TO-DATE; filterDate is the date it is made to.
    /// </summary>
    [DomainComponent]
    public class MonthlyTrialBalanceResult
    {
        public DateTime filterDate { get; set; }
        public string Category { get; set; }
        public string AccountCode { get; set; }
        public string AccountName { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
    }
}
