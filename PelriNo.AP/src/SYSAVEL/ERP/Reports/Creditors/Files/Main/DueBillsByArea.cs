using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Due Bills by Area": a report of DueBillsResults rows (SYSAVEL.ERP.Reports.Creditors.BO.DueBillsResults).
    /// </summary>
    public class DueBillsByArea : XtraReport
    {
    }
}
