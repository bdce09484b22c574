using System;

namespace PelriNo.GST.Reports.Filters
{
    /// <summary>
    /// Tax date range of the GST detail inquiry.
    /// </summary>
    public class GSTDetailFilter
    {
        public DateTime TaxDateFrom { get; set; }

        public DateTime TaxDateTo { get; set; }

        /// <summary>
        /// Brings the range to whole days before the inquiry reads it.
        /// </summary>
        public void WriteFilterValues()
        {
            TaxDateFrom = TaxDateFrom.Date;
            TaxDateTo = TaxDateTo.Date;
        }
    }
}
