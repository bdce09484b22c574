/*
 * One WVat line: its code and rate, and its amount in document and local currency.
 */
using PelriNo.BO.WTax;

namespace PelriNo.Interfaces
{
    public interface IWVat
    {
        WTaxCodes WVatCode { get; }
        decimal WVatRate { get; }
        decimal WVatAmount { get; }
        decimal WVatAmountLocal { get; }
    }
}
