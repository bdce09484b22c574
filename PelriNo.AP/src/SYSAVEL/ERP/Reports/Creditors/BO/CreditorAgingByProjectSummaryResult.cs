using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the supplier aging summary by project: one row per supplier and
    /// project.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorAgingByProjectSummaryResult : XPLiteObject
    {
        public CreditorAgingByProjectSummaryResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public Decimal Balance { get; set; }
    }
}
