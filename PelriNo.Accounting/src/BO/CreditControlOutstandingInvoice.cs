/*
 * Non-persistent, report-visible row of an outstanding receivables listing, tied through FuncName
 * to a named database function. Each column is a plain auto-property held in memory, with a Local
 * twin beside every amount.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Report;
using System;
using System.ComponentModel;

namespace PelriNo.Accounting.BO
{
    [NonPersistent, VisibleInReports(true), FuncName("dbo.QFN_CreditControl_GetAROutstandingInvoices")]
    public class CreditControlOutstandingInvoice : XPLiteObject
    {
        /// <summary>
        /// XPLiteObject needs a Session, so a row can only be built against one.
        /// </summary>
        public CreditControlOutstandingInvoice(Session session)
            : base(session)
        {
        }


        public String DocType { get; set; }
        /// <summary>
        /// Hidden from generated views; the row keeps the document key without showing it.
        /// </summary>
        [Browsable(false)]
        public Guid DocumentId { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime DocumentDate { get; set; }
        public String DocumentCode { get; set; }
        public Int32 AgeDays { get; set; }
        public Decimal Debit { get; set; }
        public Decimal DebitLocal { get; set; }
        public Decimal Credit { get; set; }
        public Decimal CreditLocal { get; set; }
        public String DocSalesPersonCode { get; set; }
        public String DocSalesPersonName { get; set; }
        public String Term { get; set; }
        public Decimal Outstanding { get; set; }
        public Decimal OutstandingLocal { get; set; }
        public Decimal Paid { get; set; }
        public Decimal PaidLocal { get; set; }
        public Decimal Balance { get; set; }
        public Decimal BalanceLocal { get; set; }
    }
}
