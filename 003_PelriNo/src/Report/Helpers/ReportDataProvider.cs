using DevExpress.ExpressApp;
using PelriNo.Report.Core;
using PelriNo.Sys;

namespace PelriNo.Report.Helpers
{
    /// <summary>
    /// Where the reports read their data and find their stored layouts.
    /// </summary>
    public static class ReportDataProvider
    {
        private static SYSAVELReportsStorage _reportsStorage;

        /// <summary>
        /// The running application's object spaces; report filters read their data through it.
        /// </summary>
        public static IObjectSpaceProvider ReportObjectSpaceProvider => GlobalData.Application.ObjectSpaceProvider;

        public static SYSAVELReportsStorage ReportsStorage => _reportsStorage ?? (_reportsStorage = new SYSAVELReportsStorage());
    }
}
