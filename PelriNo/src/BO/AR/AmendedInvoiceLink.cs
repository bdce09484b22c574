/*
 * Persists a link from an invoice known only by its Guid to an invoice record. Values are kept in
 * XPO's property store rather than in fields.
 */
using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// Links an amended invoice (InvoiceId) to the cancelled invoice it replaces.
    /// </summary>
    public class AmendedInvoiceLink : XPBaseObject
    {
        public AmendedInvoiceLink(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            // A new link gets its own Guid key when created; objects loaded from the database keep
            // their stored key, since XPO calls AfterConstruction only for new objects.
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>(nameof(Id)); }
            set { SetPropertyValue(nameof(Id), value); }
        }

        public Guid InvoiceId
        {
            get { return GetPropertyValue<Guid>(nameof(InvoiceId)); }
            set { SetPropertyValue(nameof(InvoiceId), value); }
        }

        public Invoices OriginalInvoice
        {
            get { return GetPropertyValue<Invoices>(nameof(OriginalInvoice)); }
            set { SetPropertyValue(nameof(OriginalInvoice), value); }
        }
    }
}
