using System;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Report
{
    /// <summary>
    /// The filter of a report that is its own model (an IReportModel): the report type is the
    /// type of the filter object.
    /// </summary>
    public class ReportModelContainer : IReportFilterContainer
    {
        public ReportModelContainer(Type reportType)
        {
            ReportType = reportType;
        }

        public Type ReportType { get; private set; }

        public Type FilterType => ReportType;

        public object FilterObject { get; set; }
    }
}
