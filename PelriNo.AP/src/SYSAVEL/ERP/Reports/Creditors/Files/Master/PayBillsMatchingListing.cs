using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Pay Bills Matching Listing": a report of Payment rows (PelriNo.BO.GL.Payment).
    /// </summary>
    public class PayBillsMatchingListing : XtraReport
    {
    }
}
