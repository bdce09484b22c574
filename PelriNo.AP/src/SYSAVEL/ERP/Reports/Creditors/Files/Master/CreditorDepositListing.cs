using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Supplier Deposit Listing": a report of CreditorDepositListingResult rows (SYSAVEL.ERP.Reports.Creditors.BO.CreditorDepositListingResult).
    /// </summary>
    public class CreditorDepositListing : XtraReport
    {
    }
}
