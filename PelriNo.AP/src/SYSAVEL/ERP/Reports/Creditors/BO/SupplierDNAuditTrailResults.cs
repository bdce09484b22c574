using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the supplier debit notes audit trail: one row per debit note change.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class SupplierDNAuditTrailResults : XPLiteObject
    {
        public SupplierDNAuditTrailResults(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
    }
}
