using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.Sys.Interfaces;

namespace PelriNo.BO.Report
{
    /// <summary>
    /// The layouts of one parameters type. The default layout's Id is kept in the system option
    /// named by the parameters type's full name.
    /// </summary>
    public class SysaVelReportDataCollection : List<SysaVelReportDataContainer>
    {
        public void LoadReports(IReportFilterContainer filterContainer, IObjectSpace objectSpace)
        {
            Clear();
            Type parametersType = filterContainer.FilterType;
            string defaultId = null;
            foreach (SysaVelReportData reportData in objectSpace.GetObjects<SysaVelReportData>(new BinaryOperator(nameof(SysaVelReportData.ParametersObjectTypeName), parametersType.FullName)))
            {
                if (defaultId == null)
                    defaultId = SystemData.GetSystemData<string>(reportData.Session, parametersType.FullName) ?? string.Empty;
                Add(new SysaVelReportDataContainer(reportData) { IsDefault = defaultId == reportData.Id.ToString() });
            }
        }

        /// <summary>
        /// Makes the layout the default of the parameters type, in the layout's own session.
        /// </summary>
        public void SetDefault(SysaVelReportDataContainer reportContainer, Type parametersObjectType)
        {
            foreach (SysaVelReportDataContainer container in this)
                container.IsDefault = container.ReportData.Id == reportContainer.ReportData.Id;
            reportContainer.IsDefault = true;
            SystemData.SetSystemData(((XPBaseObject)reportContainer.ReportData).Session, parametersObjectType.FullName, reportContainer.ReportData.Id);
        }
    }
}
