using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Non-persistent row of the supplier ledger detail report: one row per supplier.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorLedgerMasterData : XPLiteObject
    {
        public CreditorLedgerMasterData(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
    }
}
