using System;
using DevExpress.ExpressApp;
using DevExpress.XtraReports.UI;
using PelriNo.Sys;

namespace PelriNo.Report.Extensions
{
    /// <summary>
    /// What a report needs to read its data: an object space and its data source.
    /// </summary>
    public static class XtraReportExtensions
    {
        public static IObjectSpace GetObjectSpace(this XtraReport report, Type objectType)
        {
            return GlobalData.Application.CreateObjectSpace(objectType);
        }

        /// <summary>
        /// The filter object the report prints with becomes its data source.
        /// </summary>
        public static void SetupDataSource(this XtraReport report, object filterObject)
        {
            report.DataSource = filterObject;
        }
    }
}
