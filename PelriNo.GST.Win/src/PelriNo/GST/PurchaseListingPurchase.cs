/*
 * Holds one purchase line of the audit file. GAFInquiry sets the supplier name and number, invoice
 * date, invoice number and document code (both from the document code), line number, description,
 * local amounts and tax code. It leaves the GST number, K1 number and foreign-currency members
 * unset.
 */
using System;

namespace PelriNo.GST
{
    /// <summary>
    /// One purchase line of the GST audit file.
    /// </summary>
    public class PurchaseListingPurchase
    {
        public string SupplierName { get; set; }
        public string SupplierBRN { get; set; }
        public string SupplierGSTNo { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string InvoiceNo { get; set; }
        public string ImportK1Number { get; set; }
        public int LineNo { get; set; }
        public string ProductDescription { get; set; }
        public decimal PurchaseValueMYR { get; set; }
        public decimal PurchaseGSTValueMYR { get; set; }
        public string TaxCode { get; set; }
        public string FCYCode { get; set; }
        public decimal PurchaseValueFCY { get; set; }
        public decimal PurchaseGSTValueFCY { get; set; }
        public string DocCode { get; set; }
    }
}
