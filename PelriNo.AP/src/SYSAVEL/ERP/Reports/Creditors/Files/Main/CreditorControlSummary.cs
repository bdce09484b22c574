using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Control Summary": a report of CreditorControlSummaryResult rows (PelriNo.AP.BO.CreditorControlSummaryResult).
    /// </summary>
    public class CreditorControlSummary : XtraReport
    {
    }
}
