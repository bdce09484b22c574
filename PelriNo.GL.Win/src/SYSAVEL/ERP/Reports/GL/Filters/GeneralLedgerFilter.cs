using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using PelriNo.BO.GL;
using PelriNo.Sys;

namespace SYSAVEL.ERP.Reports.GL.Filters
{
    /// <summary>
    /// General ledger of a range of GL accounts in a date range (by default the working month up to
    /// the working date), of all projects, no project, or one project.
    /// </summary>
    [DomainComponent]
    public class GeneralLedgerFilter
    {
        public enum GeneralLedgerProjectType
        {
            AllProjects,
            NoProject,
            Project
        }

        public GeneralLedgerFilter(IObjectSpaceProvider objectSpaceProvider)
        {
            ObjectSpaceProvider = objectSpaceProvider;
            DateTo = GlobalData.AccountDate.CurrentWorkingDate;
            DateFrom = GlobalData.AccountDate.FirstDayOfCurrentMonth(DateTo);
        }

        public IObjectSpaceProvider ObjectSpaceProvider { get; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public GLAccount AccountFrom { get; set; }

        public GLAccount AccountTo { get; set; }

        public GeneralLedgerProjectType ProjectType { get; set; }

        public int ProjectId { get; set; }
    }
}
