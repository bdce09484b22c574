using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Non-persistent row of the supplier open credit listing: one row per unmatched credit.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorOpenCreditListingResult : XPLiteObject
    {
        public CreditorOpenCreditListingResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
    }
}
