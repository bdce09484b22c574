using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the remittance advices: one row per document a payment settles.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class RemittanceAdvicesDetailData : XPLiteObject
    {
        public RemittanceAdvicesDetailData(Session session)
            : base(session)
        {
        }
    }
}
