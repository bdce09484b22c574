/*
 * A settable deferred VAT flag alongside a collection of taxable account detail items.
 */
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.Others;
using System.Collections.Generic;

namespace PelriNo.Interfaces
{
    public interface IDeferredVAT
    {
        bool IsDeferredVAT { get; set; }
        ICollection<ITaxableAccountDetailItem> TaxableDetailItems { get; }
    }
}
