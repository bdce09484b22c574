/*
 * One WTax line: its code and rate, and its amount in document and local currency.
 */
using PelriNo.BO.WTax;

namespace PelriNo.Interfaces
{
    public interface IWTax
    {
        WTaxCodes WTaxCode { get; }
        decimal WTaxRate { get; }
        decimal WTaxAmount { get; }
        decimal WTaxAmountLocal { get; }
    }
}
