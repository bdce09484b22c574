/*
 * Records one matched amount that ties a ReceiptDetail or JournalDetail to an Invoices, ARCN or
 * ARDN record, with payment, local payment and tax amounts. Values live in XPO's own property
 * storage, read and written by name through GetPropertyValue and SetPropertyValue, with no backing
 * fields. Every reference is nullable, and nothing here requires any of them or checks which
 * combination is set.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base;
using PelriNo.Sys.Security;
using PelriNo.Sys;
using PelriNo.BO.AR;

namespace PelriNo.BO.GL
{
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    public class SSTMatched : XPBaseObject
    {
        public SSTMatched(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        [Key(true)]
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        public Guid Id
        {
            // Key(true) lets XPO generate the Guid. The name passed to GetPropertyValue and
            // SetPropertyValue must equal the property name, and nameof keeps the two in step.
            get => GetPropertyValue<Guid>(nameof(Id));
            set => SetPropertyValue<Guid>(nameof(Id), value);
        }

        /// <summary>
        /// Each reference is stored in the Id-suffixed column named here, and Indexed asks XPO to
        /// index that column so lookups by any single reference can use it.
        /// </summary>
        [Persistent("ReceiptDetailId"), Indexed]
        public ReceiptDetail ReceiptDetail
        {
            get => GetPropertyValue<ReceiptDetail>(nameof(ReceiptDetail));
            set => SetPropertyValue<ReceiptDetail>(nameof(ReceiptDetail), value);
        }
        
        [Persistent("JournalDetailId"), Indexed]
        public JournalDetail JournalDetail
        {
            get => GetPropertyValue<JournalDetail>(nameof(JournalDetail));
            set => SetPropertyValue<JournalDetail>(nameof(JournalDetail), value);
        }

        [Persistent("ARCNId"), Indexed]
        public ARCN ARCN
        {
            get => GetPropertyValue<ARCN>(nameof(ARCN));
            set => SetPropertyValue<ARCN>(nameof(ARCN), value);
        }

        /// <summary>
        /// Three plain decimals. Nothing in this class derives MatchPaymentLocal from MatchPayment
        /// or MatchTax from either, so whoever writes a row must set each one.
        /// </summary>
        public decimal MatchPayment
        {
            get => GetPropertyValue<decimal>(nameof(MatchPayment));
            set => SetPropertyValue<decimal>(nameof(MatchPayment), value);
        }
        public decimal MatchPaymentLocal
        {
            get => GetPropertyValue<decimal>(nameof(MatchPaymentLocal));
            set => SetPropertyValue<decimal>(nameof(MatchPaymentLocal), value);
        }
        public decimal MatchTax
        {
            get => GetPropertyValue<decimal>(nameof(MatchTax));
            set => SetPropertyValue<decimal>(nameof(MatchTax), value);
        }

        [Persistent("InvoiceId"), Indexed]
        public Invoices Invoice
        {
            get => GetPropertyValue<Invoices>(nameof(Invoice));
            set => SetPropertyValue<Invoices>(nameof(Invoice), value);
        }
        [Persistent("ARDNId"), Indexed]
        public ARDN ARDN
        {
            get => GetPropertyValue<ARDN>(nameof(ARDN));
            set => SetPropertyValue<ARDN>(nameof(ARDN), value);
        }
    }
}
