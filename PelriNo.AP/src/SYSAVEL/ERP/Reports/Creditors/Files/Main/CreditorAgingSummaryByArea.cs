using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging Summary By Area": a report of CreditorAgingSummaryResult rows (PelriNo.AP.BO.CreditorAgingSummaryResult).
    /// </summary>
    public class CreditorAgingSummaryByArea : XtraReport
    {
    }
}
