using System;

namespace PelriNo.GST
{
    /// <summary>
    /// One supply line of the GST audit file.
    /// </summary>
    public class SupplyListingSupply
    {
        public string CustomerName { get; set; }
        public string CustomerBRN { get; set; }
        public string CustomerGSTNo { get; set; }
        public DateTime InvoiceDate { get; set; }
        /// <summary>
        /// GAFInquiry fills both InvoiceNo and DocCode with the document code.
        /// </summary>
        public string InvoiceNo { get; set; }
        /// <summary>
        /// Numbered from 1 in order of addition over all sessions of one reload, independently of
        /// purchase line numbers.
        /// </summary>
        public int LineNo { get; set; }
        public string ProductDescription { get; set; }
        public decimal SupplyValueMYR { get; set; }
        public decimal SupplyGSTValueMYR { get; set; }
        public string TaxCode { get; set; }
        public string Country { get; set; }
        public string FCYCode { get; set; }
        public decimal SupplyValueFCY { get; set; }
        public decimal SupplyGSTValueFCY { get; set; }
        public string DocCode { get; set; }
    }
}
