using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging Summary By Currency": a report of CreditorAgingSummaryResult rows (PelriNo.AP.BO.CreditorAgingSummaryResult).
    /// </summary>
    public class CreditorAgingSummaryByCurrency : XtraReport
    {
    }
}
