/*
 * Extends the taxable account detail line with separate withholding-tax and withholding-VAT
 * figures. Each tax has a code, a rate, a foreign amount and a local amount, and these are plain
 * settable values that nothing here calculates.
 */
using DevExpress.ExpressApp.DC;
using PelriNo.BO.WTax;
using PelriNo.Interfaces;
using System;

namespace PelriNo.BO
{
    public class WTaxWithWVatAccountDetailItem : TaxableAccountDetailItem, IWTax, IWVat
    {
        public WTaxWithWVatAccountDetailItem(Guid id) : base(id) { }
        public decimal WTaxAmount { get; set; }
        public decimal WTaxAmountLocal { get; set; }
        public WTaxCodes WTaxCode { get; set; }
        public decimal WTaxRate { get; set; }
        public decimal WVatAmount { get; set; }
        public decimal WVatAmountLocal { get; set; }
        public WTaxCodes WVatCode { get; set; }
        public decimal WVatRate { get; set; }
    }
}
