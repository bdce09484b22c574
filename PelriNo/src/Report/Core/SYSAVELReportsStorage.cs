using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using PelriNo.BO.Report;
using PelriNo.Sys;

namespace PelriNo.Report.Core
{
    /// <summary>
    /// The stored report layouts (SysaVelReportData), found by their handle: the layout's Id.
    /// </summary>
    public class SYSAVELReportsStorage : ReportStorage
    {
        public IReportDataV2 GetReportDataByHandle(string reportContainerHandle)
        {
            IObjectSpace objectSpace = GlobalData.Application.CreateObjectSpace(typeof(SysaVelReportData));
            return objectSpace.GetObjectByKey<SysaVelReportData>(new Guid(reportContainerHandle));
        }
    }
}
