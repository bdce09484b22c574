namespace PelriNo.Report.BO
{
    /// <summary>
    /// A named group of a report menu.
    /// </summary>
    public abstract class ReportGroup
    {
        public string Name { get; set; }
    }
}
