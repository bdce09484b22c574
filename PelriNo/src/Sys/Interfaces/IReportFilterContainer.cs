using System;

namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Holds the filter object a report prints with, and the filter's type.
    /// </summary>
    public interface IReportFilterContainer
    {
        object FilterObject { get; }

        Type FilterType { get; }
    }
}
