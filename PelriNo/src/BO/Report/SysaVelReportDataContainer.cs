namespace PelriNo.BO.Report
{
    /// <summary>
    /// A report layout as the report lists show it, with whether it is the default layout of its
    /// parameters type.
    /// </summary>
    public class SysaVelReportDataContainer
    {
        public SysaVelReportDataContainer(ISysaVelReportData reportData)
        {
            ReportData = reportData;
        }

        public ISysaVelReportData ReportData { get; private set; }

        public string DisplayName => ReportData.DisplayName;

        public bool IsDefault { get; set; }
    }
}
