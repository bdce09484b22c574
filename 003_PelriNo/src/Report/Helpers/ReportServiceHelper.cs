using DevExpress.ExpressApp;
using DevExpress.XtraReports.UI;
using PelriNo.Sys;
using PelriNo.Sys.Helpers;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.Report.Helpers
{
    /// <summary>
    /// Shows report filter forms and report previews.
    /// </summary>
    public static class ReportServiceHelper
    {
        /// <summary>
        /// Shows the filter object in a detail view over the object space, where the user sets it
        /// and runs the report.
        /// </summary>
        public static void ShowReportFilterForm(IObjectSpace objectSpace, object filter, bool showAsDialog)
        {
            ViewHelper.ShowDetailView(objectSpace, filter);
        }

        /// <summary>
        /// Shows the filter form of a report that carries its own filter.
        /// </summary>
        public static void ShowReportFilterForm(IReportModel report, bool showAsDialog)
        {
            ShowReportFilterForm(GlobalData.Application.CreateObjectSpace(), report, showAsDialog);
        }

        /// <summary>
        /// A report set up by its caller, with no filter model of its own, goes straight to its
        /// preview.
        /// </summary>
        public static void ShowReportFilterForm(XtraReport report, bool showAsDialog)
        {
            report.ShowPreview();
        }

        public static void ShowPreview(XtraReport report, bool canPrint, bool canExport, Frame frame)
        {
            report.ShowPreview();
        }
    }
}
