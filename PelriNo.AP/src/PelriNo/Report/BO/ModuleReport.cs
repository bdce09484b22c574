using System.Collections.Generic;

namespace PelriNo.Report.BO
{
    /// <summary>
    /// A module's report menu. Each group the navigation offers goes into the list of its id.
    /// </summary>
    public abstract class ModuleReport
    {
        protected ModuleReport(ReportCategory category)
        {
            Category = category;
            foreach (ReportGroupNavigationItem item in GetReportNevigationItems())
                GetReportList(item.Reports.Name).Add(item.Reports);
        }

        public ReportCategory Category { get; private set; }

        public abstract ICollection<ReportGroup> MasterReports { get; }

        public abstract ICollection<ReportGroup> BatchReports { get; }

        public abstract ICollection<ReportGroup> Reports { get; }

        protected abstract IList<ReportGroup> GetReportList(string groupId);

        protected abstract IEnumerable<ReportGroupNavigationItem> GetReportNevigationItems();
    }
}
