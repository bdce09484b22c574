using System.Collections.Generic;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    /// <summary>
    /// A report that carries its own filter: its filter parameters by field name.
    /// </summary>
    public interface IReportModel
    {
        IDictionary<string, IReportFilterParam> FilterParams { get; }
    }
}
