// Stand-in for the vendor's application framework (DevExpress.ExpressApp.ReportsV2): a stored report's data and its description in the reports cache.
namespace DevExpress.ExpressApp.ReportsV2
{
    /// <summary>A stored report.</summary>
    public interface IReportDataV2
    {
    }

    /// <summary>A report as a reports cache lists it: its name and the handle it is stored under.</summary>
    public class ReportDataInfo
    {
        public string DisplayName { get; set; }

        public string ReportContainerHandle { get; set; }
    }
}
