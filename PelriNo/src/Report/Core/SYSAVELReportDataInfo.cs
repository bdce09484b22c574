using DevExpress.ExpressApp.ReportsV2;

namespace PelriNo.Report.Core
{
    /// <summary>
    /// A stored report layout as the in-place reports cache lists it.
    /// </summary>
    public class SYSAVELReportDataInfo : ReportDataInfo
    {
    }
}
