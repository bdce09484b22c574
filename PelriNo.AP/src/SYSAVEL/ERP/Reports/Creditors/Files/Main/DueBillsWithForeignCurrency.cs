using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Due Bills with Foreign Currency": a report of DueBillsResults rows (SYSAVEL.ERP.Reports.Creditors.BO.DueBillsResults).
    /// </summary>
    public class DueBillsWithForeignCurrency : XtraReport
    {
    }
}
