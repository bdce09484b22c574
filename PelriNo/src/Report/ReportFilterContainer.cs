using System;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Report
{
    /// <summary>
    /// The filter of a report printed with a plain filter object of the given type.
    /// </summary>
    public class ReportFilterContainer : IReportFilterContainer
    {
        public ReportFilterContainer(Type filterType)
        {
            FilterType = filterType;
        }

        public Type FilterType { get; private set; }

        public object FilterObject { get; set; }
    }
}
