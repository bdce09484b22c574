using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Supplier Listing - A4 Size": a report of Creditors rows (PelriNo.BO.AP.Creditors).
    /// </summary>
    public class CreditorListingDetailA4 : XtraReport
    {
    }
}
