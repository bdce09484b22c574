using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Supplier Listing By Area": a report of Creditors rows (PelriNo.BO.AP.Creditors).
    /// </summary>
    public class CreditorListingWithGrouping : XtraReport
    {
    }
}
