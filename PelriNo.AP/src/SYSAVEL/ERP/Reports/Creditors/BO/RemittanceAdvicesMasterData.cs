using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the remittance advices: one row per payment.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class RemittanceAdvicesMasterData : XPLiteObject
    {
        public RemittanceAdvicesMasterData(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
    }
}
