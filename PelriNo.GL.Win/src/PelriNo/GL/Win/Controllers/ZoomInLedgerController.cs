/*
 * Three list-view controllers give report result grids a ZoomIn action that drills from one row
 * into ledger detail. Each action hit-tests the grid at the current mouse position instead of
 * using the focused row. It then looks up the GLAccount for that row's account code in a new
 * object space and opens a general-ledger zoom or a report filter form. The controllers differ in
 * where the date range comes from: a newly built report filter, the trial balance's year and
 * month, or dates stored on the row itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils;

using PelriNo.BO.GL;
using DevExpress.Xpo;
using PelriNo.Report;
using DevExpress.ExpressApp.ReportsV2;

using SYSAVEL.ERP.Reports.GL;
using SYSAVEL.ERP.Reports.GL.BO;
using SYSAVEL.ERP.Reports.GL.Helpers;
using PelriNo.GL.Filters;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using PelriNo.Report.Helpers;
using PelriNo.Sys;
using DevExpress.Data.Filtering;
using SYSAVEL.ERP.Reports.GL.Filters;
using PelriNo.Common;
using ListView = DevExpress.ExpressApp.ListView;

namespace PelriNo.GL.Win.Controllers
{
    public class ZoomInSummaryLedgerAccountController : ObjectViewController<ListView, SummaryLedgerAccountResults>
    {
        private SimpleAction _ZoomInSummaryLedger;

        public ZoomInSummaryLedgerAccountController()
        {
            TargetObjectType = typeof(SummaryLedgerAccountResults);
            // The action is registered under the "ZoomIn" category, and the public ZoomIn property
            // below exposes it.
            _ZoomInSummaryLedger = new SimpleAction(this, "ZoomInSummaryLedger", "ZoomIn");
            _ZoomInSummaryLedger.Execute += _ZoomInSummaryLedger_Execute;
        }

        private void _ZoomInSummaryLedger_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            HandleZoomIn();
        }

        private void HandleZoomIn()
        {
            GridListEditor gridlistEditor = (GridListEditor)View.Editor;
            GridControl gridControl = gridlistEditor.Grid;
            // Works from the cursor position, so invoking the action while the pointer is outside
            // any grid view does nothing.
            GridView gridView = gridControl.GetViewAt(gridControl.PointToClient(Control.MousePosition)) as GridView;
            if (gridView == null)
                return;

            GridHitInfo hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Control.MousePosition));
            // Goes on only when the cursor is over a data cell with a valid row handle; headers
            // and empty grid space return early.
            if (!hitInfo.InRowCell || !(hitInfo.RowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle))
                return;

            var obj = gridView.GetRow(hitInfo.RowHandle);
            var os = Application.CreateObjectSpace();
            // The result row carries only the account code, so the full account is looked up by
            // code in a separate object space.
            GLAccount gla = os.FindObject<GLAccount>(new BinaryOperator("GLAccountCode", ((SummaryLedgerAccountResults)obj).GLAccountCode));
            
            // The dates come from a freshly constructed SummaryLedgerAccountFilter, so they are
            // whatever its constructor sets, not values from the clicked row.
            var filter = new SummaryLedgerAccountFilter(ReportDataProvider.ReportObjectSpaceProvider);

            GeneralLedgerHelper.ZoomInLedger(gla.GLAccountCode, filter.DateFrom, filter.DateTo, false);
        }

        public SimpleAction ZoomIn
        {
            get { return _ZoomInSummaryLedger; }
        }
    }

    /// <summary>
    /// Trial balance rows are per month, so this zoom builds a whole-month range and picks its
    /// target by the account's SACode and the country.
    /// </summary>
    public class ZoomInTrialBalanceController : ObjectViewController<ListView, TrialBalanceResults>
    {
        private SimpleAction _ZoomInTrialBalance;

        public ZoomInTrialBalanceController()
        {
            TargetObjectType = typeof(TrialBalanceResults);
            _ZoomInTrialBalance = new SimpleAction(this, "ZoomInTrialBalance", "ZoomIn");
            _ZoomInTrialBalance.Execute += _ZoomInTrialBalance_Execute;
        }

        private void _ZoomInTrialBalance_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            HandleZoomIn();
        }

        private void HandleZoomIn()
        {
            GridListEditor gridlistEditor = (GridListEditor)View.Editor;
            GridControl gridControl = gridlistEditor.Grid;
            GridView gridView = gridControl.GetViewAt(gridControl.PointToClient(Control.MousePosition)) as GridView;
            if (gridView == null)
                return;

            GridHitInfo hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Control.MousePosition));
            if (!hitInfo.InRowCell || !(hitInfo.RowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle))
                return;

            var obj = gridView.GetRow(hitInfo.RowHandle);
            var os = Application.CreateObjectSpace();
            GLAccount gla = os.FindObject<GLAccount>(new BinaryOperator("GLAccountCode", ((TrialBalanceResults)obj).GLAccountCode));
            var filter = new TrialBalanceFilter(ReportDataProvider.ReportObjectSpaceProvider);
            // The trial balance filter supplies one year and month, and DaysInMonth gives the last
            // day. For month 2 of a leap year, for example, the range runs from day 1 to day 29.
            int year = filter.Year;
            int month = filter.Month;
            int monthLastDay = DateTime.DaysInMonth(year, month);

            // PROJECT and CC_PF accounts, and every account in a country other than "MY", go to
            // the notes-to-accounts report. All other accounts open the general ledger filter
            // form.
            if (gla.SACode == SAType.PROJECT || gla.SACode == SAType.CC_PF || GlobalData.CountryCode != "MY")
            {
                IReportModel report = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.GL.Files.Main.NotesToAccounts");
                
                report.FilterParams["TransactionDate"].StartValue = new DateTime(year, month, 1);
                report.FilterParams["TransactionDate"].EndValue = new DateTime(year, month, monthLastDay);
                // Start and end hold the same code, which narrows the account range to the clicked
                // account alone.
                report.FilterParams["GLAccountCode"].StartValue = ((TrialBalanceResults)obj).GLAccountCode;
                report.FilterParams["GLAccountCode"].EndValue = ((TrialBalanceResults)obj).GLAccountCode;
                report.FilterParams["GLAccountCode"].Included = true;
                ReportServiceHelper.ShowReportFilterForm(report, true);
            }
            else
            {
                // Same whole-month range, with AccountFrom and AccountTo both set to the clicked
                // account, shown in the filter form before the ledger zoom.
                var glf = new GeneralLedgerFilter(ReportDataProvider.ReportObjectSpaceProvider);
                glf.DateFrom = new DateTime(year, month, 1);
                glf.DateTo = new DateTime(year, month, monthLastDay);
                glf.AccountFrom = gla;
                glf.AccountTo = gla;

                ReportServiceHelper.ShowReportFilterForm(os, glf, true);

                // Runs after ShowReportFilterForm returns, using gla.ToString() and whatever dates
                // glf holds at that point.
                GeneralLedgerHelper.ZoomInLedger(gla.ToString(), glf.DateFrom, glf.DateTo, false);
            }
        }

        public SimpleAction ZoomInTrialBalance
        {
            get { return _ZoomInTrialBalance; }
        }
    }
    /// <summary>
    /// Drill-down for date-range trial balance results.
    /// </summary>
    public class ZoomInTrialBalanceDateRangeController : ObjectViewController<ListView, TrialBalanceDateRangeResults>
    {
        private SimpleAction _ZoomInTrialBalance;

        public ZoomInTrialBalanceDateRangeController()
        {
            TargetObjectType = typeof(TrialBalanceDateRangeResults);
            _ZoomInTrialBalance = new SimpleAction(this, "ZoomInTrialBalanceDateRange", "ZoomIn");
            _ZoomInTrialBalance.Execute += _ZoomInTrialBalance_Execute;
        }

        private void _ZoomInTrialBalance_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            HandleZoomIn();
        }

        private void HandleZoomIn()
        {
            GridListEditor gridlistEditor = (GridListEditor)View.Editor;
            GridControl gridControl = gridlistEditor.Grid;
            GridView gridView = gridControl.GetViewAt(gridControl.PointToClient(Control.MousePosition)) as GridView;
            if (gridView == null)
                return;

            GridHitInfo hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Control.MousePosition));
            if (!hitInfo.InRowCell || !(hitInfo.RowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle))
                return;

            var obj = gridView.GetRow(hitInfo.RowHandle);

            var os = Application.CreateObjectSpace();

            GLAccount gla = os.FindObject<GLAccount>(new BinaryOperator("GLAccountCode", ((TrialBalanceDateRangeResults)obj).AccountCode));

            var filter = new TrialBalanceDateRangeFilter(ReportDataProvider.ReportObjectSpaceProvider);

            var glf = new GeneralLedgerFilter(ReportDataProvider.ReportObjectSpaceProvider);            
            // Unlike the other two controllers, the date range and project selection come from the
            // clicked row, so the ledger filter repeats the criteria that produced that row.
            glf.DateFrom = ((TrialBalanceDateRangeResults)obj).FilterDateFrom;
            glf.DateTo = ((TrialBalanceDateRangeResults)obj).FilterDateTo;
            glf.AccountFrom = gla;
            glf.AccountTo = gla;
            
            // Casts between the two enum types by underlying value, so the project type carries
            // over only while both enums keep matching numeric values.
            glf.ProjectType = (GeneralLedgerFilter.GeneralLedgerProjectType)((TrialBalanceDateRangeResults)obj).ProjectFilterType;
            glf.ProjectId = ((TrialBalanceDateRangeResults)obj).ProjectFilterId;
            // Only the filter form is shown here; no ZoomInLedger call follows.
            ReportServiceHelper.ShowReportFilterForm(os, glf, true);
        }

        public SimpleAction ZoomInTrialBalance
        {
            get { return _ZoomInTrialBalance; }
        }
    }
}
