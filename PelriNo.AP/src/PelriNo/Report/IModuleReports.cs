using DevExpress.ExpressApp.ReportsV2;

namespace PelriNo.Report
{
    /// <summary>
    /// A module's reports: which filter prints a list or a document of each type, and its
    /// predefined reports.
    /// </summary>
    public interface IModuleReports
    {
        void RegisterReports(IRegisterReportType reportType);
        void AddPredefinedReports(PredefinedReportsUpdater updater);
    }
}
