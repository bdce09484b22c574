/*
 * Header line of the purchases .DAT file, written by FileHelpers as comma-separated fields in the
 * order they are declared. ReadCompanyProfile copies the TIN, company and trade names, addresses,
 * RDO code and branch from the profile, turning missing text into empty strings. The purchase
 * totals, the input tax with its creditable and non-creditable parts, and the period are all left
 * to the caller.
 */
using FileHelpers;
using PelriNo.BO.Maint;

namespace PelriNo.GST.BO.BIRDATFiles
{
    /// <summary>
    /// Header record (H) of the BIR purchases .DAT file: the company, the month's totals and the period.
    /// </summary>
    [DelimitedRecord(",")]
    public class BIRPurchasesDATHeaderFile
    {
        public string Header;
        public string Purchases;
        public string TINNo = "";
        public string CompanyName = "";
        public string LastName = "";
        public string FirstName = "";
        public string MiddleName = "";
        public string TradeName = "";
        public string Address1 = "";
        public string Address2 = "";
        public decimal TotalEexemptPurchases;
        public decimal TotalZeroRatedPurchases;
        public decimal TotalPurchasesOfServices;
        public decimal TotalPurchasesOfCapitalGoods;
        public decimal TotalOtherPurchases;
        public decimal TotalInputTax;
        /// <summary>
        /// Creditable and NonCreditable are independent fields. Nothing here checks that they add
        /// up to TotalInputTax.
        /// </summary>
        public decimal Creditable;
        public decimal NonCreditable;
        public string RDOCode = "";
        public string DateTo;
        public string ReportMonth;
        public string BranchCode = "";

        public void ReadCompanyProfile(CompanyProfile profile)
        {
            // FormatTIN drops every non-digit and keeps at most nine digits. A RegNo with fewer
            // digits is written as it is, without padding.
            TINNo = new PelriNo.GST.BO.BIRData.BIRDATFiles.BirDatFormatter().FormatTIN(profile.RegNo);
            CompanyName = profile.CompanyName ?? "";
            TradeName = profile.TradeName ?? "";
            Address1 = profile.Address1 ?? "";
            Address2 = profile.Address2 ?? "";
            // RDOCode comes from the linked RDO data only when that link exists; otherwise it is
            // empty.
            RDOCode = profile.RDOData != null ? profile.RDOData.RDOCode : "";
            BranchCode = profile.BranchCode ?? "";
        }
    }
}
