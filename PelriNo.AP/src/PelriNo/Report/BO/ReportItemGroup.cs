namespace PelriNo.Report.BO
{
    /// <summary>
    /// A submenu of a report menu: its name and its entries.
    /// </summary>
    public abstract class ReportItemGroup : ReportGroup
    {
        public ReportItemCollection Reports { get; set; }
    }
}
