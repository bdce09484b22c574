/*
 * Lays out and sorts the monthly trial balance pivot grid, and opens the ledger when an account
 * code is clicked in it. When an inquiry begins, MonthlyTrialBalanceInquiryController finds the
 * InquiryResult list view in the parent detail view and hooks its pivot editor's ControlsCreated
 * event. If the pivot control does not exist yet, it creates it and best-fits it.
 * ListEditor_ControlsCreated places the fields, hides totals and headers, and sorts Category
 * through orderDict. MonthlyTrialBalanceZoomInController is a separate controller on the result
 * list view; it handles single left clicks on column values.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SYSAVEL.ERP.Reports.GL.Filters;
using PelriNo.Report.Editors;
using PelriNo.Report.Interfaces;
using System.Windows.Forms;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.XtraPivotGrid;
using DevExpress.Data;
using SYSAVEL.ERP.Reports.GL.Helpers;
using SYSAVEL.ERP.Reports.GL.BO;
using ListView = DevExpress.ExpressApp.ListView;

namespace PelriNo.GL.Win.Controllers
{
    public class MonthlyTrialBalanceInquiryController : ObjectViewController<DetailView, MonthlyTrialBalanceFilter>
    {
        /// <summary>
        /// Sort rank for each Category label: OPENING first, Jan to Dec in calendar order,
        /// YEAR-TO-DATE last. Without it the default sort would put "Apr" before "Jan". Every
        /// Category value must be one of these keys, since the lookup in PivotGrid_CustomFieldSort
        /// throws on any other.
        /// </summary>
        public Dictionary<string, int> orderDict = new Dictionary<string, int>
        {
          {"OPENING" , 1},
          {"Jan", 2},
          {"Feb", 3},
          {"Mar", 4},
          {"Apr", 5},
          {"May", 6},
          {"Jun", 7},
          {"Jul", 8},
          {"Aug", 9},
          {"Sep", 10},
          {"Oct", 11},
          {"Nov", 12},
          {"Dec", 13},
          {"YEAR-TO-DATE", 14}
        };
        protected override void OnActivated()
        {
            base.OnActivated();
            // The layout is applied only if the current filter implements INotifyReportInquiry and
            // so raises InquiryBegin.
            if (View.CurrentObject is INotifyReportInquiry)
                ((INotifyReportInquiry)View.CurrentObject).InquiryBegin += MonthlyTrialBalanceInquiryController_InquiryBegin;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (View.CurrentObject is INotifyReportInquiry)
                ((INotifyReportInquiry)View.CurrentObject).InquiryBegin -= MonthlyTrialBalanceInquiryController_InquiryBegin;
        }

        private void MonthlyTrialBalanceInquiryController_InquiryBegin(object sender, EventArgs e)
        {
            // Only acts when the filter view sits in a nested frame whose parent detail view holds
            // the InquiryResult item.
            if (Frame is NestedFrame nestedFrame)
            {
                if (nestedFrame.ViewItem.View is DetailView detailView)
                {
                    if (detailView.FindItem("InquiryResult") is InquiryResultPropertyEditor editor)
                    {
                        // Creating the editor's control builds its inner frame and list view,
                        // which the next check needs.
                        if (editor.Control == null) editor.CreateControl();
                        if (editor.Frame != null)
                        {
                            DevExpress.ExpressApp.ListView lv = editor.Frame.View as DevExpress.ExpressApp.ListView;
                            MonthlyTrialBalanceFilter filter = ((DevExpress.ExpressApp.View)View).CurrentObject as MonthlyTrialBalanceFilter;
                            PivotGridListEditor pivotListEditor = lv.Editor as PivotGridListEditor;
                            // The layout is applied in ListEditor_ControlsCreated when the pivot
                            // editor reports its controls as created.
                            pivotListEditor.ControlsCreated += new EventHandler(ListEditor_ControlsCreated);
                            // If the pivot control is not there yet, it is created now and its
                            // columns are fitted to their content.
                            if (pivotListEditor.PivotGridControl == null)
                            {
                                pivotListEditor.CreateControls();
                                PivotGridControl pvGrid = pivotListEditor.PivotGridControl;
                                pvGrid.BestFit();
                            }
                        }
                    }
                }
            }
        }

        private void ListEditor_ControlsCreated(object sender, EventArgs e)
        {
            PivotGridListEditor pivotListEditor = sender as PivotGridListEditor;
            PivotGridControl pvGrid = pivotListEditor.PivotGridControl;
            MonthlyTrialBalanceFilter filter = ((DevExpress.ExpressApp.View)View).CurrentObject as MonthlyTrialBalanceFilter;
            // Grand totals and the data, filter and column headers are hidden. filterDate goes to
            // the filter area, Category labels the rows, AccountCode and AccountName label the
            // columns in that order, and Debit and Credit are the data fields.
            pvGrid.OptionsView.ShowColumnGrandTotals = false;
            pvGrid.OptionsView.ShowDataHeaders = false;
            pvGrid.OptionsView.ShowFilterHeaders = false;
            pvGrid.OptionsView.ShowColumnHeaders = false;
            pvGrid.Fields["filterDate"].Area = PivotArea.FilterArea;
            pvGrid.Fields["Category"].Area = PivotArea.RowArea;
            pvGrid.Fields["AccountCode"].Area = PivotArea.ColumnArea;
            pvGrid.Fields["AccountCode"].AreaIndex = 0;
            pvGrid.Fields["AccountName"].Area = PivotArea.ColumnArea;
            pvGrid.Fields["AccountName"].AreaIndex = 1;
            pvGrid.Fields["Debit"].Area = DevExpress.XtraPivotGrid.PivotArea.DataArea;
            pvGrid.Fields["Debit"].AreaIndex = 0;
            pvGrid.Fields["Credit"].Area = DevExpress.XtraPivotGrid.PivotArea.DataArea;
            pvGrid.Fields["Credit"].AreaIndex = 1;

            // Category uses a custom sort so that rows follow orderDict rather than alphabetical
            // order.
            pvGrid.Fields["Category"].SortMode = PivotSortMode.Custom;
            pvGrid.CustomFieldSort += PivotGrid_CustomFieldSort;
        }

        private void PivotGrid_CustomFieldSort(object sender, PivotGridCustomFieldSortEventArgs e)
        {
            MonthlyTrialBalanceFilter filter = ((DevExpress.ExpressApp.View)View).CurrentObject as MonthlyTrialBalanceFilter;
            // Only the Category field is sorted here; other fields fall back to the default sort
            // because Handled stays false.
            if (e.Field.FieldName.Equals("Category"))
            {
                // Get the currently processed row values.
                object aValue1 = e.GetListSourceColumnValue(e.ListSourceRowIndex1, "Category");
                object aValue2 = e.GetListSourceColumnValue(e.ListSourceRowIndex2, "Category");
                // Compares the ranks, not the labels: "Mar" (4) against "OPENING" (1) gives a
                // positive result, so Mar sorts after OPENING.
                e.Result = System.Collections.Comparer.Default.Compare(orderDict[aValue1.ToString()], orderDict[aValue2.ToString()]);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// A single left click on an account code column value opens the ledger for that account, from the period's
    /// first date to the report date.
    /// </summary>
    public class MonthlyTrialBalanceZoomInController : ObjectViewController<ListView, MonthlyTrialBalanceResult>
    {
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            // The zoom-in works through the pivot control's mouse clicks, so the handler is
            // attached once the view's controls exist.
            PivotGridListEditor pivotListEditor = (PivotGridListEditor)View.Editor;
            if (pivotListEditor != null)
            {
                PivotGridControl gridControl = pivotListEditor.PivotGridControl;
                gridControl.MouseClick += new MouseEventHandler(PivotGrid_MouseClick);
            }
        }

        private void PivotGrid_MouseClick(object sender, MouseEventArgs e)
        {
            PivotGridListEditor pivotListEditor = (PivotGridListEditor)View.Editor;
            PivotGridControl gridControl = pivotListEditor.PivotGridControl;
            // Only single left clicks zoom in; right clicks and double clicks are ignored.
            if (e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                PivotGridHitInfo ghi = gridControl.CalcHitInfo(e.Location);
                if (ghi.ValueInfo != null)
                {
                    bool isColumn = ghi.ValueInfo.IsColumn;
                    String colName = ghi.ValueInfo.Field.ToString();
                    // Row-area values and the Account Name field are ignored. Any other column
                    // value clicked is passed on as the account code.
                    if (isColumn && !colName.Equals("Account Name"))
                    {
                        // The report date comes from the grid's drill-down records; with no
                        // records there is nothing to zoom into.
                        PivotDrillDownDataSource dataSource = gridControl.CreateDrillDownDataSource();
                        if (dataSource.RowCount == 0) return;
                        // filterDate of the first record is turned into a string and parsed back,
                        // so it must be in a format DateTime.Parse accepts.
                        DateTime reportDate = DateTime.Parse(dataSource.GetValue(0, "filterDate").ToString());
                        String accountCode = ghi.ValueInfo.Value.ToString();
                        // The ledger spans from the first date of the period that holds the report
                        // date up to the report date itself.
                        GeneralLedgerHelper.ZoomInLedger(accountCode, SYSAVEL.ERP.Reports.GL.Helpers.GLDataHelper.GetCurrentPeriodFirstDate(reportDate), reportDate, false);
                    }
                }
            }
        }
    }
}
