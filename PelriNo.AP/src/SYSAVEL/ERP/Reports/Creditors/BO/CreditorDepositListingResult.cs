using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the supplier deposit listing: one row per deposit.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorDepositListingResult : XPLiteObject
    {
        public CreditorDepositListingResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
    }
}
