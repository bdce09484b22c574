// Stand-in for the vendor's application framework (DevExpress.ExpressApp.ReportsV2): the updater
// that registers the modules' predefined reports (report type, data type, parameters type).
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.Updating;

namespace DevExpress.ExpressApp.ReportsV2
{
    public class PredefinedReport
    {
        internal PredefinedReport(Type reportType, string displayName, Type dataType, Type parametersObjectType, bool isInplaceReport)
        {
            ReportType = reportType; DisplayName = displayName; DataType = dataType; ParametersObjectType = parametersObjectType; IsInplaceReport = isInplaceReport;
        }
        public Type ReportType { get; }
        public string DisplayName { get; }
        public Type DataType { get; }
        public Type ParametersObjectType { get; }
        public bool IsInplaceReport { get; }
    }

    public class PredefinedReportsUpdater : ModuleUpdater
    {
        /// <summary>Every predefined report registered by any updater, for the report views to list.</summary>
        public static IList<PredefinedReport> Reports { get; } = new List<PredefinedReport>();

        public PredefinedReportsUpdater(XafApplication application, IObjectSpace objectSpace, Version currentDBVersion)
            : base(objectSpace, currentDBVersion)
        {
            Application = application;
        }

        public XafApplication Application { get; }

        public void AddPredefinedReport<T>(string displayName, Type dataType, bool isInplaceReport = false) =>
            AddPredefinedReport<T>(displayName, dataType, null, isInplaceReport);

        /// <summary>
        /// This stub only adds the registration to a static list shared by all updaters and writes
        /// nothing to the database, whereas the framework's updater stores predefined reports as
        /// report data objects when the database is updated.
        /// </summary>
        public void AddPredefinedReport<T>(string displayName, Type dataType, Type parametersObjectType, bool isInplaceReport = false)
        {
            lock (Reports)
            {
                foreach (PredefinedReport report in Reports)
                    if (report.ReportType == typeof(T) && report.DisplayName == displayName) return;
                Reports.Add(new PredefinedReport(typeof(T), displayName, dataType, parametersObjectType, isInplaceReport));
            }
        }
    }
}
