/*
 * Adds a zoom-in action to list views of CreditorAgingSummaryResult that drills into the grid cell
 * under the mouse pointer. A click on the Company column opens the matching Creditors detail view.
 * Any other cell opens the 6-month or 12-month creditor aging report filter, preset to that row's
 * supplier, as-of date and zero-balance option. The row is found by hit-testing the WinForms grid,
 * not taken from the view's selection.
 */
using System;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;
using PelriNo.AP.BO;
using PelriNo.BO.AP;
using PelriNo.AP.Filters;
using PelriNo.Report.Helpers;
using PelriNo.Sys.Helpers;

namespace PelriNo.AP.Controllers
{
    public class ZoomInCreditorAgingController : ObjectViewController<DevExpress.ExpressApp.ListView, CreditorAgingSummaryResult>
    {
        private SimpleAction _ZoomInCreditorAging;
        public ZoomInCreditorAgingController()
        {
            TargetObjectType = typeof(CreditorAgingSummaryResult);

            _ZoomInCreditorAging = new SimpleAction(this, "ZoomInCreditorAging", "ZoomIn");
            _ZoomInCreditorAging.Execute += _ZoomInCreditorAging_Execute;

        }

        private void _ZoomInCreditorAging_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            HandleZoomIn();
        }

        private void HandleZoomIn()
        {
            // Requires a WinForms GridListEditor. The row comes from the cursor position when the
            // action runs, so running it with the pointer outside a grid row does nothing.
            var listEditor = (GridListEditor)View.Editor;
            var gridControl = listEditor.Grid;
            GridView gridView = (GridView)gridControl.GetViewAt(((System.Windows.Forms.Control)gridControl).PointToClient(Control.MousePosition));
            if (gridView == null) return;

            var htInfo = gridView.CalcHitInfo(((System.Windows.Forms.Control)gridControl).PointToClient(Control.MousePosition));

            // Returns when the hit is a header, group row, empty space or any other area that is
            // not a cell.
            if (!htInfo.InRowCell || htInfo.RowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle) return;

            var currentObject = gridView.GetRow(htInfo.RowHandle);
            IObjectSpace os = Application.CreateObjectSpace();
            // The supplier is found by CompanyCode; creditor may be null when no Creditors row has
            // that code.
            Creditors creditor = os.FindObject<Creditors>(new BinaryOperator("CompanyCode", ((CreditorAgingSummaryResult)currentObject).CompanyCode));
            DateTime asOfDateLocal = ((CreditorAgingSummaryResult)currentObject).AsOfDate;
            int MonthNoLocal = ((CreditorAgingSummaryResult)currentObject).MonthNo;
            bool includeZerolocal = ((CreditorAgingSummaryResult)currentObject).IncludeZero;

            // Matches on the grid column's Name, not on its caption or field name.
            if (htInfo.Column.Name.Equals("Company"))
            {
                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator("CompanyCode", ((CreditorAgingSummaryResult)currentObject).CompanyCode) );
            }

            else
            {
                // MonthNo selects the report: 6 uses CreditorAgingFilter, 12 uses
                // CreditorAging12MonthsFilter, and any other value opens nothing.
                if (MonthNoLocal == 6)
                {
                    var rptFilter = new CreditorAgingFilter(ReportDataProvider.ReportObjectSpaceProvider);
                    // Setting both ends of the range to the same creditor limits the report to
                    // that one supplier.
                    rptFilter.SupplierFrom = rptFilter.SupplierTo = creditor;
                    rptFilter.AsOfDate = asOfDateLocal;
                    // IncludeZero is only ever switched on here. When the row's flag is false, the
                    // filter keeps its own default.
                    if (includeZerolocal)
                        rptFilter.IncludeZero = true;
                    ReportServiceHelper.ShowReportFilterForm(os, rptFilter, true);
                    
                }
                else if (MonthNoLocal == 12)
                {
                    var rptFilter = new CreditorAging12MonthsFilter(ReportDataProvider.ReportObjectSpaceProvider);
                    rptFilter.SupplierFrom = rptFilter.SupplierTo = creditor;
                    rptFilter.AsOfDate = asOfDateLocal;
                    if (includeZerolocal)
                        rptFilter.IncludeZero = true;
                    ReportServiceHelper.ShowReportFilterForm(os, rptFilter, true);
                }
            }

        }
        public SimpleAction ZoomInCreditorAging { get => _ZoomInCreditorAging; }
    }
}
