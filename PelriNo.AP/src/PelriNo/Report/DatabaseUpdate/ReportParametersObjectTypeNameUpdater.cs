using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using PelriNo.BO.Report;

namespace PelriNo.Report.DatabaseUpdate
{
    /// <summary>
    /// Base of the updaters that move saved report layouts to a new filter type, while the stored
    /// version still asks for it.
    /// </summary>
    public abstract class ReportParametersObjectTypeNameUpdater : ModuleUpdater
    {
        protected ReportParametersObjectTypeNameUpdater(IObjectSpace objectSpace, Version currentDBVersion)
            : base(objectSpace, currentDBVersion)
        {
        }

        protected abstract bool ShouldUpdate();

        /// <summary>
        /// Layouts that printed with the report type as their parameters, or that are the
        /// predefined report, now print with the filter type; their changes are committed.
        /// </summary>
        protected void UpdateReportFilterTypeName(Type filterType, Type reportType, Type dataType, Type predefinedReportType)
        {
            if (!ShouldUpdate())
                return;
            foreach (SysaVelReportData reportData in ObjectSpace.GetObjects<SysaVelReportData>(CriteriaOperator.Or(
                new BinaryOperator("ParametersObjectTypeName", reportType.FullName),
                new BinaryOperator("PredefinedReportType", predefinedReportType.FullName))))
                reportData.ParametersObjectTypeName = filterType.FullName;
            ObjectSpace.CommitChanges();
        }
    }
}
