/*
 * Settable non-tax invoice flag, alongside the document's taxable detail items, which are
 * read-only.
 */
using System.Collections.Generic;
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface ISupportNonTaxInvoice
    {
        bool IsNonTaxInvoice { get; set; }
        IEnumerable<ITaxableAccountDetailItem> TaxableDetailItems { get; }
    }
}
