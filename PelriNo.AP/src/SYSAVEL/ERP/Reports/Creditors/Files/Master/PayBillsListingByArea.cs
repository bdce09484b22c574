using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Pay Bills Listing By Area": a report of Payment rows (PelriNo.BO.GL.Payment).
    /// </summary>
    public class PayBillsListingByArea : XtraReport
    {
    }
}
