namespace PelriNo.Report.Filters
{
    /// <summary>
    /// Names of report option parameters set from code.
    /// </summary>
    public enum ReportParamField
    {
        OutstandingMonths
    }
}
