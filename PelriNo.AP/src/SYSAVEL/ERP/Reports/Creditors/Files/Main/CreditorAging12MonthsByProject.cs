using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Aging 12 months By Project": a report of CreditorAgingByProjectResult rows (SYSAVEL.ERP.Reports.Creditors.BO.CreditorAgingByProjectResult).
    /// </summary>
    public class CreditorAging12MonthsByProject : XtraReport
    {
    }
}
