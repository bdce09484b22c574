using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Reports.Creditors.BO
{
    /// <summary>
    /// Non-persistent row of the creditor purchases and budget: one row per supplier and document
    /// type (Purchases or Budget); months and years give the last month of the twelve.
    /// </summary>
    [NonPersistent, VisibleInReports(true)]
    public class CreditorPurchasesAndBudgetResult : XPLiteObject
    {
        public CreditorPurchasesAndBudgetResult(Session session)
            : base(session)
        {
        }

        public String CompanyCode { get; set; }
        public String DocType { get; set; }
        public Int32 months { get; set; }
        public Int32 years { get; set; }
    }
}
