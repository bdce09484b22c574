using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging 12 months A3 Format": a report of CreditorAgingResult rows (PelriNo.AP.BO.CreditorAgingResult).
    /// </summary>
    public class CreditorAging12MonthsA3 : XtraReport
    {
    }
}
