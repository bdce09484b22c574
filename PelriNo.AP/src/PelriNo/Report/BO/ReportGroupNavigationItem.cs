namespace PelriNo.Report.BO
{
    /// <summary>
    /// A report group offered in the navigation.
    /// </summary>
    public class ReportGroupNavigationItem
    {
        public ReportGroupNavigationItem(ReportItemCollection reports)
        {
            Reports = reports;
        }

        public ReportItemCollection Reports { get; private set; }
    }
}
