using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Non-persistent row of the supplier matching listing: one row per knock-off match.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorMatchingListingResult : XPLiteObject
    {
        public CreditorMatchingListingResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public DateTime DocDate { get; set; }
    }
}
