using System.Collections.Generic;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    /// <summary>
    /// A report that carries its own filter: its filter parameters and its option parameters, by name.
    /// </summary>
    public interface IReportModel
    {
        IDictionary<string, IReportFilterParam> FilterParams { get; }

        IDictionary<string, IReportFilterParam> OptionParams { get; }
    }
}
