namespace PelriNo.Report.BO
{
    /// <summary>
    /// The module whose reports a report menu holds.
    /// </summary>
    public enum ReportCategory
    {
        AP
    }
}
