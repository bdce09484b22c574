/*
 * Lets a user drill down from a cell of the creditor purchases-and-payments grid. Each time the
 * action runs, the handler hit-tests the cell under the mouse pointer and reads that row. The
 * company-code column opens the creditor found by code, and the transaction column opens the
 * creditor found by name. A month column becomes one calendar month of the row's year. It then
 * opens the bills report for purchases rows or the bill-payments report for payments rows, both
 * filtered to that creditor and month.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Validation;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System;
using System.Windows.Forms;
using System.Globalization;
using PelriNo.Sys.Helpers;
using DevExpress.Data.Filtering;
using PelriNo.Report.Helpers;
using PelriNo.Report;
using PelriNo.AP.BO;
using PelriNo.BO.AP;
using DevExpress.XtraReports.Parameters;
using SYSAVEL.ERP.Reports.Creditors.BO;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using ListView = DevExpress.ExpressApp.ListView;

namespace PelriNo.AP.Controllers
{
    public class ZoomInCreditorPurchasesAndPayments : ObjectViewController<ListView, CreditorPurchaseAndPaymentsResults>
    {
        /// <summary>
        /// Created in the constructor and exposed through the ZoomInCreditorPurchasesAndPayment
        /// property.
        /// </summary>
        private SimpleAction _ZoomInCreditorPurchasesAndPayments;

        public ZoomInCreditorPurchasesAndPayments()
            : base()
        {
            this.TargetObjectType = typeof(CreditorPurchaseAndPaymentsResults);

            _ZoomInCreditorPurchasesAndPayments = new SimpleAction(this, "ZoomInCreditorPurchasesAndPayments", "ZoomIn");

            _ZoomInCreditorPurchasesAndPayments.Execute += _ZoomInCreditorPurchasesAndPayments_Execute;
        }

        void _ZoomInCreditorPurchasesAndPayments_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            HandleZoomIn();
        }

        private void HandleZoomIn()
        {
            // Both casts assume the WinForms grid list editor; another editor type throws
            // InvalidCastException.
            GridListEditor gridListEditor = ((GridListEditor)base.View.Editor);
            GridControl gridControl = ((WinColumnsListEditor)gridListEditor).Grid;
            // The pointer position picks the cell, not the focused row. A null view means the
            // pointer is outside the grid's views, and the method returns.
            GridView gridView = (GridView)gridControl.GetViewAt(gridControl.PointToClient(Control.MousePosition));
            if (gridView == null) return;
            GridHitInfo info = gridView.CalcHitInfo(gridControl.PointToClient(Control.MousePosition));
            // Only data cells go on; headers, blank areas and the invalid row handle int.MinValue
            // stop here.
            if (!info.InRowCell || info.RowHandle == int.MinValue) return;
            object row = gridView.GetRow(info.RowHandle);
            GridColumn grdCol = info.Column;
            IObjectSpace os = Application.CreateObjectSpace();
            if (grdCol.Name.Equals("CompanyCode"))
            {
                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator(nameof(Creditors.CompanyCode), ((CreditorPurchaseAndPaymentsResults)row).CompanyCode));

            }

            // The name is matched exactly as spelled. Unlike the CompanyCode branch, this one
            // looks up the creditor by CompanyName.
            if (grdCol.Name.Equals("Transcation"))
            {
                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator(nameof(Creditors.CompanyName), ((CreditorPurchaseAndPaymentsResults)row).CompanyName));
            }
            if (grdCol.Name.Contains("Month"))
            {
                string docType = ((CreditorPurchaseAndPaymentsResults)row).DocType;
                int monthsCount = ((CreditorPurchaseAndPaymentsResults)row).months;
                // The Name only needs to contain "Month", but the month comes from the Caption.
                // The caption must be an English abbreviation like "Mar", or ParseExact throws
                // FormatException.
                string monthName = grdCol.Caption.ToString();
                int monthNum = DateTime.ParseExact(monthName, "MMM", CultureInfo.InvariantCulture).Month;
                int year = ((CreditorPurchaseAndPaymentsResults)row).years;

                // Months after the row's months value are taken from the previous year. With years
                // = 2025 and months = 6, "Apr" stays in 2025 with 30 days, while "Dec" gives 12 >
                // 6, so the year becomes 2024 with 31 days.
                if (monthNum > monthsCount)
                    year--;
                int days = DateTime.DaysInMonth(year, monthNum);
                // The dates are built as day-MMM-year text and parsed with the invariant culture,
                // so the result does not depend on the user's locale. For the "Dec" example this
                // gives 1-Dec-2024 to 31-Dec-2024.
                string monthStartDate = "1-" + monthName + "-" + year;
                string monthEndDate = days + "-" + monthName + "-" + year;
                DateTime startDate = DateTime.Parse(monthStartDate, CultureInfo.InvariantCulture);
                DateTime endDate = DateTime.Parse(monthEndDate, CultureInfo.InvariantCulture);
                Creditors creditor = os.FindObject<Creditors>(new BinaryOperator(nameof(Creditors.CompanyCode), ((CreditorPurchaseAndPaymentsResults)row).CompanyCode));
                // Only "Purchases" and "Payments" open a report; any other doc type shows nothing.
                if (docType == "Purchases")
                {
                    IReportModel rModel;
                    rModel = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Master.BillsListing");
                    // Both reports get the same filters: the chosen month as the document-date
                    // range, and a creditor range that starts and ends at the row's code.
                    rModel.FilterParams["DocDate"].StartValue = startDate;
                    rModel.FilterParams["DocDate"].EndValue = endDate;
                    rModel.FilterParams["Creditor.CompanyCode"].StartValue = ((CreditorPurchaseAndPaymentsResults)row).CompanyCode;
                    rModel.FilterParams["Creditor.CompanyCode"].EndValue = ((CreditorPurchaseAndPaymentsResults)row).CompanyCode;
                    rModel.FilterParams["Creditor.CompanyCode"].Included = true;
                    ReportServiceHelper.ShowReportFilterForm(rModel, true);
                }
                if (docType == "Payments")
                {
                    IReportModel rModel;
                    // Payments rows open the bill-payments listing instead of the bills listing,
                    // with identical filter settings.
                    rModel = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Master.PayBillsListing");
                    rModel.FilterParams["DocDate"].StartValue = startDate;
                    rModel.FilterParams["DocDate"].EndValue = endDate;
                    rModel.FilterParams["Creditor.CompanyCode"].StartValue = ((CreditorPurchaseAndPaymentsResults)row).CompanyCode;
                    rModel.FilterParams["Creditor.CompanyCode"].EndValue =((CreditorPurchaseAndPaymentsResults)row).CompanyCode;
                    rModel.FilterParams["Creditor.CompanyCode"].Included = true;
                    ReportServiceHelper.ShowReportFilterForm(rModel, true);
                }
            }
        }
        private void ZoomInCreditorPurchasesAndPayments_InquiryBegin(object sender, EventArgs e)
        {
            // Checks the view's current object against the validation rules registered for the
            // Save context.
            Validator.RuleSet.Validate(View.ObjectSpace, View.CurrentObject, ContextIdentifier.Save);
        }
        public SimpleAction ZoomInCreditorPurchasesAndPayment
        {
            get { return _ZoomInCreditorPurchasesAndPayments; }
        }
    }
}
