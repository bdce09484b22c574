using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging 12 months With Last Pay Info": a report of CreditorAgingResult rows (PelriNo.AP.BO.CreditorAgingResult).
    /// </summary>
    public class CreditorAging12MonthsWithLastPayInfo : XtraReport
    {
    }
}
