using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Supplier Areas Listing": a report of Areas rows (PelriNo.BO.Maint.Areas).
    /// </summary>
    public class CreditorAreasListing : XtraReport
    {
    }
}
