using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging Summary A3 Format": a report of CreditorAgingSummaryResult rows (PelriNo.AP.BO.CreditorAgingSummaryResult).
    /// </summary>
    public class CreditorAgingSummaryA3 : XtraReport
    {
    }
}
