using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using PelriNo.Report.Helpers;

namespace PelriNo.Report.Controllers
{
    /// <summary>
    /// Opens the filter form of a report, given the report's filter type.
    /// </summary>
    public class ShowReportFilterFormWindowController : WindowController
    {
        public void ShowReportFilterForm(Type filterType)
        {
            var filter = Activator.CreateInstance(filterType, ReportDataProvider.ReportObjectSpaceProvider);
            ReportServiceHelper.ShowReportFilterForm(Application.CreateObjectSpace(), filter, true);
        }
    }
}
