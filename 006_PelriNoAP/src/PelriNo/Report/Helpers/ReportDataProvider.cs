// TEMPORARY: belongs to h-core (003 PelriNo.Report.Helpers; 005 uses it too)
using DevExpress.ExpressApp;

namespace PelriNo.Report.Helpers
{
    /// <summary>
    /// Where reports read their data: the object space provider their filters are made with.
    /// </summary>
    public static class ReportDataProvider
    {
        public static IObjectSpaceProvider ReportObjectSpaceProvider { get; set; }
    }
}
