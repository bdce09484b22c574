using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Outstanding Bills with Foreign Currency": a report of OutstandingBillsResult rows (SYSAVEL.ERP.Reports.Creditors.BO.OutstandingBillsResult).
    /// </summary>
    public class OutstandingBillsWithForeignCurrency : XtraReport
    {
    }
}
