using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the supplier aging by project: one row per supplier, project and
    /// outstanding document.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorAgingByProjectResult : XPLiteObject
    {
        public CreditorAgingByProjectResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public Decimal Balance { get; set; }
    }
}
