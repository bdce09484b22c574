using System;
using DevExpress.ExpressApp.DC;

namespace SYSAVEL.ERP.Reports.GL.BO
{
    /// <summary>
    /// One GL account's line of the trial balance of a date range, with the range and project
    /// filter it was made for.
    /// </summary>
    [DomainComponent]
    public class TrialBalanceDateRangeResults
    {
        public string AccountCode { get; set; }
        public DateTime FilterDateFrom { get; set; }
        public DateTime FilterDateTo { get; set; }
        public int ProjectFilterType { get; set; }
        public int ProjectFilterId { get; set; }
    }
}
