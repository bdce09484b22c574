using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Non-persistent row of the supplier ledger detail report: one row per ledger entry of a
    /// supplier.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorLedgerDetailData : XPLiteObject
    {
        public CreditorLedgerDetailData(Session session)
            : base(session)
        {
        }
    }
}
