/*
 * Exposes a document's bank-charge data for GL posting: the account, an assignable tax code and
 * rate, and charge and tax amounts, each with a Local counterpart. It also carries the currency
 * and rate and a posting strategy. BankChargesType is 0 for ReceivePayment and 1 for Payment.
 */
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Enums;

namespace PelriNo.Interfaces
{
    public enum BankChargesType { ReceivePayment, Payment}

    public interface IBankCharges
    {
        GLAccount BankChargesAccount { get; }
        TaxCodes BankChargesTaxCode { get; set; }
        decimal BankChargesTaxRate { get; }
        decimal BankChargesAmount { get; }
        decimal BankChargesAmountLocal { get; }
        decimal BankChargesTaxAmount { get; }
        decimal BankChargesTaxAmountLocal { get; }
        Currencies Currency { get; }
        decimal CurrencyRate { get; }
        GLPostingStrategy PostingStrategy { get; }
    }
}
