using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the purchases audit trail: one row per bill change.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class PurchasesAuditTrailResults : XPLiteObject
    {
        public PurchasesAuditTrailResults(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
    }
}
