using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.BO.AR;

namespace PelriNo.Common
{
    /// <summary>
    /// Reads and writes an amended invoice's original invoice through its AmendedInvoiceLink
    /// row. The value read is kept in the invoice's loaded value store until the store is
    /// cleared; an original invoice in use by a link is marked as linked.
    /// </summary>
    public class AmendedInvoiceLinkMemberValueHelper
    {
        private const string OriginalInvoiceKey = "OriginalInvoice";
        private readonly LoadedValueStore _loadedValues;

        public AmendedInvoiceLinkMemberValueHelper(LoadedValueStore loadedValues)
        {
            _loadedValues = loadedValues;
        }

        public Invoices GetOriginalInvoice(Session session, Guid invoiceId)
        {
            if (!_loadedValues.IsPropertyLoaded(OriginalInvoiceKey))
                _loadedValues.SetPropertyValue(OriginalInvoiceKey, FindLink(session, invoiceId)?.OriginalInvoice);
            return _loadedValues.GetPropertyValue<Invoices>(OriginalInvoiceKey);
        }

        public void SetOriginalInvoice(Session session, Guid invoiceId, Invoices originalInvoice)
        {
            AmendedInvoiceLink link = FindLink(session, invoiceId);
            if (link?.OriginalInvoice != null)
                link.OriginalInvoice.IsLinkedWithAmendedInvoice = false;
            if (originalInvoice == null)
                link?.Delete();
            else
            {
                if (link == null)
                    link = new AmendedInvoiceLink(session) { InvoiceId = invoiceId };
                link.OriginalInvoice = originalInvoice;
                originalInvoice.IsLinkedWithAmendedInvoice = true;
            }
            _loadedValues.SetPropertyValue(OriginalInvoiceKey, originalInvoice);
        }

        private static AmendedInvoiceLink FindLink(Session session, Guid invoiceId)
        {
            return session.FindObject<AmendedInvoiceLink>(new BinaryOperator(nameof(AmendedInvoiceLink.InvoiceId), invoiceId));
        }
    }
}
