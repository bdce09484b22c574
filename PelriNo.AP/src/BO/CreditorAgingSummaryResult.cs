using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Non-persistent row of the supplier aging summary: one row per supplier, with the as-of date
    /// and month count it was aged by.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorAgingSummaryResult : XPLiteObject
    {
        public CreditorAgingSummaryResult(Session session)
            : base(session)
        {
        }

        public DateTime AsOfDate { get; set; }
        public String CompanyCode { get; set; }
        public Boolean IncludeZero { get; set; }
        public Int32 MonthNo { get; set; }
        public Decimal Balance { get; set; }
    }
}
