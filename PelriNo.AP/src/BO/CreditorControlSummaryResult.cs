using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Non-persistent row of the creditor control summary: one row per supplier for the period.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorControlSummaryResult : XPLiteObject
    {
        public CreditorControlSummaryResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public String CompanyName { get; set; }
        public String StartDate { get; set; }
        public String EndDate { get; set; }
    }
}
