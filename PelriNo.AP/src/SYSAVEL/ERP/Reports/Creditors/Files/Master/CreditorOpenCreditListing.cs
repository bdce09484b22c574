using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// CreditorOpenCreditListing: a report of CreditorOpenCreditListingResult rows (PelriNo.AP.BO.CreditorOpenCreditListingResult).
    /// </summary>
    public class CreditorOpenCreditListing : XtraReport
    {
    }
}
