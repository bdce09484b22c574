using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.AP.BO
{
    /// <summary>
    /// Non-persistent row of the creditor purchases and payments: one row per supplier and document
    /// type (Purchases or Payments); months and years give the last month of the twelve.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorPurchaseAndPaymentsResults : XPLiteObject
    {
        public CreditorPurchaseAndPaymentsResults(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public String CompanyName { get; set; }
        public String DocType { get; set; }
        public Int32 months { get; set; }
        public Int32 years { get; set; }
    }
}
