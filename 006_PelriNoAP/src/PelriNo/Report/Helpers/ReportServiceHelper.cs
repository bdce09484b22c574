// TEMPORARY: belongs to h-core (003 PelriNo.Report.Helpers; 005 uses it too)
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
    /// Opens a report's filter in a window; with showPreview, OK shows the report of the rows the
    /// filter's GetCriteria selects.
    /// </summary>
    public static class ReportServiceHelper
    {
        public static void ShowReportFilterForm(IObjectSpace objectSpace, object filter, bool showPreview)
        {
            PredefinedReport report = PredefinedReportsUpdater.Reports.FirstOrDefault(o => o.ParametersObjectType == filter.GetType());
            ShowFilter(objectSpace, filter, showPreview, report);
        }

        public static void ShowReportFilterForm(IReportModel reportModel, bool showPreview)
        {
            PredefinedReport report = PredefinedReportsUpdater.Reports.FirstOrDefault(o => o.ReportType == reportModel.GetType());
            ShowFilter(GlobalData.Application.CreateObjectSpace(), reportModel, showPreview, report);
        }

        static void ShowFilter(IObjectSpace objectSpace, object filter, bool showPreview, PredefinedReport report)
        {
            XafApplication application = GlobalData.Application;
            DetailView view = application.CreateDetailView(objectSpace, filter, false);
            DialogController dc = application.CreateController<DialogController>();
            dc.SaveOnAccept = false;
            if (showPreview && report != null)
                dc.Accepting += (s, e) => ShowPreview(objectSpace, filter, report);
            ShowViewParameters svp = new ShowViewParameters(view) { TargetWindow = TargetWindow.NewModalWindow };
            svp.Controllers.Add(dc);
            application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
        }

        static void ShowPreview(IObjectSpace objectSpace, object filter, PredefinedReport report)
        {
            CriteriaOperator criteria = (CriteriaOperator)filter.GetType().GetMethod("GetCriteria", Type.EmptyTypes)?.Invoke(filter, null);
            XtraReport xtraReport = filter as XtraReport ?? (XtraReport)Activator.CreateInstance(report.ReportType);
            xtraReport.DisplayName = report.DisplayName;
            xtraReport.DataSource = objectSpace.GetObjects(report.DataType, criteria);
            xtraReport.ShowPreview();
        }
    }
}
