using System;
using System.Linq;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.Report.Helpers
{
    /// <summary>
    /// Finds report models by their type's full name among the loaded assemblies.
    /// </summary>
    public static class ReportTypesInfo
    {
        /// <summary>
        /// A new instance of the named report; null when no loaded assembly holds it.
        /// </summary>
        public static IReportModel FindReport(string reportTypeName)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(reportTypeName)).FirstOrDefault(t => t != null);
            return type == null ? null : (IReportModel)Activator.CreateInstance(type);
        }
    }
}
