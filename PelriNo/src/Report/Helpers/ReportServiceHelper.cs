using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraReports.UI;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.Report.Helpers
{
    /// <summary>
    /// Shows report filter forms and report previews.
    /// </summary>
    public static class ReportServiceHelper
    {
        /// <summary>
        /// Shows the filter object in a detail view over the object space, where the user sets it;
        /// OK runs the report registered for the filter and previews the rows the filter selects.
        /// </summary>
        public static void ShowReportFilterForm(IObjectSpace objectSpace, object filter, bool showAsDialog)
        {
            XafApplication application = GlobalData.Application;
            var parameters = new ShowViewParameters(application.CreateDetailView(objectSpace, filter, true));
            if (showAsDialog) parameters.TargetWindow = TargetWindow.NewModalWindow;
            DialogController dialog = application.CreateController<DialogController>();
            dialog.SaveOnAccept = false;
            dialog.Accepting += (s, e) =>
            {
                XtraReport report = CreateReport(objectSpace, filter);
                if (report != null) ShowPreview(report, true, true, null);
            };
            parameters.Controllers.Add(dialog);
            application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(null, null));
        }

        /// <summary>
        /// The first report registered with the filter's type (or the filter itself when it is the
        /// report), over the rows of its data type that the filter's criteria select; null when no
        /// report is registered with the filter.
        /// </summary>
        private static XtraReport CreateReport(IObjectSpace objectSpace, object filter)
        {
            PredefinedReport registered = PredefinedReportsUpdater.Reports.FirstOrDefault(r => r.ParametersObjectType == filter.GetType() || r.ReportType == filter.GetType());
            if (registered == null) return null;
            XtraReport report = filter as XtraReport ?? (XtraReport)Activator.CreateInstance(registered.ReportType);
            var criteria = filter.GetType().GetMethod("GetCriteria", Type.EmptyTypes)?.Invoke(filter, null) as CriteriaOperator;
            report.DataSource = objectSpace.GetObjects(registered.DataType, criteria);
            return report;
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
