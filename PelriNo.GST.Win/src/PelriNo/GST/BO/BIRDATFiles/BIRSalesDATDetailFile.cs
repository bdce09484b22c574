using FileHelpers;

namespace PelriNo.GST.BO.BIRDATFiles
{
    /// <summary>
    /// Detail record (D) of the BIR sales .DAT file: one counterparty and its totals.
    /// </summary>
    [DelimitedRecord(",")]
    public class BIRSalesDATDetailFile
    {
        public string Detail;
        public string Sales;
        public string TINNo;
        public string CompanyName;
        public string LastName;
        public string FirstName;
        public string MiddleName;
        public string Address1;
        public string Address2;
        public decimal TotalEexemptSales;
        public decimal TotalZeroRatedSales;
        public decimal TotalVATSales;
        public decimal TotalOutputTax;
        public string CompanyRegNo;
        public string DateTo;
    }
}
