using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the outstanding bills: one row per bill not fully paid.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class OutstandingBillsResult : XPLiteObject
    {
        public OutstandingBillsResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
        public Decimal Outstanding { get; set; }
    }
}
