/*
 * WVat totals in document and local currency, together with their per-code details.
 */
using System.Collections.Generic;
using PelriNo.BO.WTax;

namespace PelriNo.Interfaces
{
    public interface ISupportWVat
    {
        decimal WVatTotalAmount { get; }
        decimal WVatTotalAmountLocal { get; }
        IEnumerable<IWVat> WVatDetails { get; }
    }
}
