/*
 * Describes one comma-delimited detail line for the FileHelpers library: fields are written in
 * declaration order, so reordering them changes the file layout.
 */
using FileHelpers;

namespace PelriNo.GST.BO.BIRDATFiles
{
    /// <summary>
    /// Detail record (D) of the BIR purchases .DAT file: one counterparty and its totals.
    /// </summary>
    [DelimitedRecord(",")]
    public class BIRPurchasesDATDetailFile
    {
        public string Detail;
        public string Purchases;
        public string TINNo;
        public string CompanyName;
        public string LastName;
        public string FirstName;
        public string MiddleName;
        public string Address1;
        public string Address2;
        /// <summary>
        /// The five purchase-category totals come before the input tax total; as plain decimals
        /// they take FileHelpers' default number conversion.
        /// </summary>
        public decimal TotalEexemptPurchases;
        public decimal TotalZeroRatedPurchases;
        public decimal TotalPurchasesOfServices;
        public decimal TotalPurchasesOfCapitalGoods;
        public decimal TotalOtherPurchases;
        public decimal TotalInputTax;
        public string CompanyRegNo;
        public string DateTo;
    }
}
