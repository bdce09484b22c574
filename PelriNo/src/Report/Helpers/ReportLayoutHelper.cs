using System.IO;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.XtraReports.UI;
using PelriNo.BO.Report;

namespace PelriNo.Report.Helpers
{
    /// <summary>
    /// Builds reports from their stored layouts.
    /// </summary>
    public static class ReportLayoutHelper
    {
        public static XtraReport CreateReport(XafApplication application, ISysaVelReportData reportData)
        {
            XtraReport report = new XtraReport { DisplayName = reportData.DisplayName };
            if (reportData.Content != null)
                LoadContent(report, reportData.Content);
            return report;
        }

        /// <summary>
        /// The stored layout's report, with the filter object it prints for as its parameters.
        /// </summary>
        public static XtraReport CreateReport(XafApplication application, IReportDataV2 reportData, object filterObject)
        {
            XtraReport report = CreateReport(application, (ISysaVelReportData)reportData);
            report.Tag = filterObject;
            return report;
        }

        public static void LoadContent(XtraReport report, byte[] content)
        {
            using (MemoryStream stream = new MemoryStream(content))
                report.LoadLayout(stream);
        }
    }
}
