using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging Summary 12 Months By Project": a report of CreditorAgingByProjectSummaryResult rows (SYSAVEL.ERP.Reports.Creditors.BO.CreditorAgingByProjectSummaryResult).
    /// </summary>
    public class CreditorAgingSummary12MonthsByProject : XtraReport
    {
    }
}
