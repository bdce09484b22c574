using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging Summary By Supplier Category": a report of CreditorAgingSummaryResult rows (PelriNo.AP.BO.CreditorAgingSummaryResult).
    /// </summary>
    public class CreditorAgingSummaryByCategory : XtraReport
    {
    }
}
