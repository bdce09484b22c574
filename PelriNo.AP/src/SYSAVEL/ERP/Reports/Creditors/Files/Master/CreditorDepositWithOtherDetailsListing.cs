using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Supplier Deposit with Other Details Listing": a report of CreditorDepositListingResult rows (SYSAVEL.ERP.Reports.Creditors.BO.CreditorDepositListingResult).
    /// </summary>
    public class CreditorDepositWithOtherDetailsListing : XtraReport
    {
    }
}
