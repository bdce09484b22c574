using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the supplier ledger: one row per ledger entry.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorLedgerResult : XPLiteObject
    {
        public CreditorLedgerResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
    }
}
