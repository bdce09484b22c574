using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the supplier credit notes audit trail: one row per credit note change.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class SupplierCNAuditTrailResults : XPLiteObject
    {
        public SupplierCNAuditTrailResults(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
    }
}
