using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Non-persistent row of the supplier aging report: one row per supplier and outstanding
    /// document.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorAgingResult : XPLiteObject
    {
        public CreditorAgingResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public Decimal Balance { get; set; }
    }
}
