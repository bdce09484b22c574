using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging 12 months By Area": a report of CreditorAgingResult rows (PelriNo.AP.BO.CreditorAgingResult).
    /// </summary>
    public class CreditorAging12MonthsByArea : XtraReport
    {
    }
}
