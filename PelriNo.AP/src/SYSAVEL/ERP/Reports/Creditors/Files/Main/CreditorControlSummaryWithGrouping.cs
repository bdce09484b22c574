using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Control Summary by Area": a report of CreditorControlSummaryResult rows (PelriNo.AP.BO.CreditorControlSummaryResult).
    /// </summary>
    public class CreditorControlSummaryWithGrouping : XtraReport
    {
    }
}
