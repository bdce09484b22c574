using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging With Last Pay Info": a report of CreditorAgingResult rows (PelriNo.AP.BO.CreditorAgingResult).
    /// </summary>
    public class CreditorAgingWithLastPayInfo : XtraReport
    {
    }
}
