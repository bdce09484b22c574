/*
 * WTax summary: the type, the totals in document and local currency, and the per-code details.
 */
using System.Collections.Generic;
using PelriNo.BO.WTax;

namespace PelriNo.Interfaces
{
    public interface ISupportWTax
    {
        WTaxType WTaxType { get; }
        decimal WTaxTotalAmount { get; }
        decimal WTaxTotalAmountLocal { get; }
        IEnumerable<IWTax> WTaxDetails { get; }
    }
}
