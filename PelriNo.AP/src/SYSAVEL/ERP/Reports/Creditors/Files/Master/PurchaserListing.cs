using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Purchaser Listing": a report of Purchasers rows (PelriNo.BO.AP.Purchasers).
    /// </summary>
    public class PurchaserListing : XtraReport
    {
    }
}
