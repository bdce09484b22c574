/*
 * One comma-delimited detail line of the importation .DAT file, written by FileHelpers in field
 * declaration order. Reordering these fields therefore reorders the file's columns.
 */
using FileHelpers;

namespace PelriNo.GST.BO.BIRDATFiles
{
    /// <summary>
    /// Detail record (D) of the BIR importation .DAT file: one importation entry.
    /// </summary>
    [DelimitedRecord(",")]
    public class BIRImportationDATDetailFile
    {
        public string Detail;
        public string Importation;
        public string ImportEntryNo;
        public string ReleaseDate;
        public string CompanyName;
        public string LastName;
        public string FirstName;
        public string MiddleName;
        /// <summary>
        /// Dates are kept as strings, so their form in the file is exactly the text put in these
        /// fields.
        /// </summary>
        public string ImportationDate;
        public string OriginCountry;
        public decimal DutiableValue;
        public decimal AllCharges;
        public decimal Exempt;
        public decimal TaxableGoods;
        public decimal VAT;
        public string ORNumber;
        public string PaymentDate;
        public string CompanyRegNo;
        public string BranchCode;
        public string DateTo;
    }
}
