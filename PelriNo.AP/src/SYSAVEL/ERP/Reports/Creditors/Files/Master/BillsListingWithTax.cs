using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Bills Listing With Tax": a report of Bills rows (PelriNo.BO.AP.Bills).
    /// </summary>
    public class BillsListingWithTax : XtraReport
    {
    }
}
