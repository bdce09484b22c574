using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using PelriNo.Sys;

namespace SYSAVEL.ERP.Reports.GL.Filters
{
    /// <summary>
    /// Trial balance of a month of a year, by default the working month.
    /// </summary>
    [DomainComponent]
    public class TrialBalanceFilter
    {
        public TrialBalanceFilter(IObjectSpaceProvider objectSpaceProvider)
        {
            ObjectSpaceProvider = objectSpaceProvider;
            Year = GlobalData.AccountDate.CurrentWorkingDate.Year;
            Month = GlobalData.AccountDate.CurrentWorkingDate.Month;
        }

        public IObjectSpaceProvider ObjectSpaceProvider { get; }

        public int Year { get; set; }

        public int Month { get; set; }
    }
}
