/*
 * Lets a user drill down from a cell of the creditor control summary grid. When the action runs,
 * the handler hit-tests the cell under the mouse pointer and reads that row's company code and
 * period. It then chooses a target from the clicked column's name. The account and name columns
 * open the matching creditor's detail view. The invoice, debit, credit and payment columns open a
 * report filter form preset to that creditor and period. Nothing is kept between runs, because
 * each execution hit-tests again.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Validation;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Xpo;
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.SystemModule;
using System.Linq;
using DevExpress.Persistent.Base;
using PelriNo.BO.AP;
using PelriNo.Sys.Helpers;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Report.Helpers;
using PelriNo.Report;
using PelriNo.AP.BO;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using ListView = DevExpress.ExpressApp.ListView;

namespace PelriNo.AP.Controllers
{
    public class ZoomInCreditorControlSummaryController : ObjectViewController<ListView, CreditorControlSummaryResult>
    {
        /// <summary>
        /// Created once in the constructor and exposed read-only through the
        /// ZoomInCreditorControlSummary property.
        /// </summary>
        private SimpleAction _ZoomInCreditorControlSummary;

        public ZoomInCreditorControlSummaryController()
            : base()
        {
            this.TargetObjectType = typeof(CreditorControlSummaryResult);

            // The arguments are the owning controller, the action id the application model uses,
            // and the category "ZoomIn".
            _ZoomInCreditorControlSummary = new SimpleAction(this, "ZoomInCreditorControlSummary", "ZoomIn");
            _ZoomInCreditorControlSummary.Execute += _ZoomInCreditorControlSummary_Execute;
        }

        void _ZoomInCreditorControlSummary_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            HandleZoomIn();
        }

        public event EventHandler<EventArgs> InquiryBegin;

        private void HandleZoomIn()
        {
            // Both casts assume the list view uses the WinForms grid editor; any other list editor
            // makes them throw InvalidCastException.
            GridListEditor gridListEditor = ((GridListEditor)base.View.Editor);
            GridControl gridControl = ((WinColumnsListEditor)gridListEditor).Grid;
            // The pointer position, not the focused row, decides which cell is zoomed. GetViewAt
            // returns null when the pointer is over no view, and the method then does nothing.
            GridView gridView = (GridView)gridControl.GetViewAt(gridControl.PointToClient(Control.MousePosition));
            if (gridView == null) return;
            GridHitInfo info = gridView.CalcHitInfo(gridControl.PointToClient(Control.MousePosition));
            // Only a data cell goes on from here. Headers, empty space and int.MinValue, the
            // grid's invalid row handle, all end the method.
            if (!info.InRowCell || info.RowHandle == int.MinValue) return;
            object row = gridView.GetRow(info.RowHandle);
            GridColumn grdCol = info.Column;
            IObjectSpace os = Application.CreateObjectSpace();
            var cmpCode  = ((CreditorControlSummaryResult)row).CompanyCode;
            string startDateText = ((CreditorControlSummaryResult)row).StartDate;
            string endDateText = ((CreditorControlSummaryResult)row).EndDate;
            // Both date strings must parse under the current culture. Parsing happens before any
            // column test, so the rule applies to every zoom, including clicks on Acc# and Name.
            DateTime startDate = DateTime.Parse(startDateText);
            DateTime endDate = DateTime.Parse(endDateText);
            // Matching uses the column's Name, not its caption. Acc# and Name must match exactly,
            // while the later branches only test for a substring.
            if (grdCol.Name.Equals("Acc#"))
            {
                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator(nameof(Creditors.CompanyCode), ((CreditorControlSummaryResult)row).CompanyCode));
            }
            else if (grdCol.Name.Equals("Name"))
            {
                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator(nameof(Creditors.CompanyName), ((CreditorControlSummaryResult)row).CompanyName));
            }
            else
            {
                IReportModel rModel;
                // Order decides names that hold more than one keyword: a name containing both
                // Debit and Credit opens the debit-note report, because Debit is tested first. A
                // name matching no keyword opens nothing.
                if (grdCol.Name.Contains("Invoices"))
                {
                    rModel = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Master.BillsListing");
                    // The document-date range is the row's period. The creditor range starts and
                    // ends at the same code, so the report covers one creditor: code C1 with the
                    // row's dates lists only C1's documents in that window.
                    rModel.FilterParams["DocDate"].StartValue = startDate;
                    rModel.FilterParams["DocDate"].EndValue = endDate;
                    rModel.FilterParams["Creditor.CompanyCode"].StartValue = cmpCode;
                    rModel.FilterParams["Creditor.CompanyCode"].EndValue = cmpCode;
                    rModel.FilterParams["Creditor.CompanyCode"].Included = true;
                    ReportServiceHelper.ShowReportFilterForm(rModel, true);
                }
                else if (grdCol.Name.Contains("Debit"))
                {
                    rModel = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorDebitNoteListing");
                    rModel.FilterParams["DocDate"].StartValue = startDate;
                    rModel.FilterParams["DocDate"].EndValue = endDate;
                    rModel.FilterParams["Creditor.CompanyCode"].StartValue = cmpCode;
                    rModel.FilterParams["Creditor.CompanyCode"].EndValue = cmpCode;
                    rModel.FilterParams["Creditor.CompanyCode"].Included = true;
                    ReportServiceHelper.ShowReportFilterForm(rModel, true);
                }
                else if (grdCol.Name.Contains("Credit"))
                {
                    rModel = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Master.CreditorCreditNoteListing");
                    rModel.FilterParams["DocDate"].StartValue = startDate;
                    rModel.FilterParams["DocDate"].EndValue = endDate;
                    rModel.FilterParams["Creditor.CompanyCode"].StartValue = cmpCode;
                    rModel.FilterParams["Creditor.CompanyCode"].EndValue = cmpCode;
                    rModel.FilterParams["Creditor.CompanyCode"].Included = true;
                    ReportServiceHelper.ShowReportFilterForm(rModel, true);
                }
                else if (grdCol.Name.Contains("Payment"))
                {
                    rModel = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Master.PayBillsListing");
                    rModel.FilterParams["DocDate"].StartValue = startDate;
                    rModel.FilterParams["DocDate"].EndValue = endDate;
                    rModel.FilterParams["Creditor.CompanyCode"].StartValue = cmpCode;
                    rModel.FilterParams["Creditor.CompanyCode"].EndValue = cmpCode;
                    rModel.FilterParams["Creditor.CompanyCode"].Included = true;
                    ReportServiceHelper.ShowReportFilterForm(rModel, true);
                }
            }

        }

        void ZoomInCreditorControlSummaryController_InquiryBegin(object sender, EventArgs e)
        {
            // Checks the view's current object against the validation rules registered for the
            // Save context.
            Validator.RuleSet.Validate(View.ObjectSpace, View.CurrentObject, ContextIdentifier.Save);
        }

        public SimpleAction ZoomInCreditorControlSummary
        {
            get { return _ZoomInCreditorControlSummary; }
        }
    }
}
