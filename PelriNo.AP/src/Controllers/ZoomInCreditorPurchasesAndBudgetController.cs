/*
 * Lets a user drill down from a cell of the creditor purchases-and-budget grid. Each time the
 * action runs, the handler hit-tests the cell under the mouse pointer. The company-code and
 * transactions columns open the creditor's detail view. A month column turns its caption and the
 * row's year into one calendar month. Purchases rows then open the bills-listing report filtered
 * to that creditor and month, and budget rows open the monthly budget list for that year.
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
using System.Globalization;
using PelriNo.BO.AP;
using PelriNo.Sys.Helpers;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Report.Helpers;
using PelriNo.Report;
using SYSAVEL.ERP.Reports.Creditors.BO;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using ListView = DevExpress.ExpressApp.ListView;

namespace PelriNo.AP.Controllers
{
    public class ZoomInCreditorPurchasesAndBudgetController : ObjectViewController<ListView, CreditorPurchasesAndBudgetResult>
    {
        /// <summary>
        /// Created in the constructor and exposed through the ZoomInCreditorPurchasesAndBudgets
        /// property.
        /// </summary>
        private SimpleAction _ZoomInCreditorPurchasesAndBudget;

        public ZoomInCreditorPurchasesAndBudgetController()
            : base()
        {
            this.TargetObjectType = typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorPurchasesAndBudgetResult);

            _ZoomInCreditorPurchasesAndBudget = new SimpleAction(this, "ZoomInCreditorPurchasesAndBudget", "ZoomIn");
           
            _ZoomInCreditorPurchasesAndBudget.Execute += _ZoomInCreditorPurchasesAndBudget_Execute;
        }

        void _ZoomInCreditorPurchasesAndBudget_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            HandleZoomIn();
        }

        private void HandleZoomIn()
        {
            // Both casts assume the list view uses the WinForms grid editor; any other editor
            // throws InvalidCastException.
            GridListEditor grdLstEdtBudgetLineSummary = ((GridListEditor)base.View.Editor);
            GridControl grBudgetLineSummary = ((WinColumnsListEditor)grdLstEdtBudgetLineSummary).Grid;
            // The cell under the pointer is zoomed, not the focused row. A null view means the
            // pointer is over no view, and nothing happens.
            GridView grvBudgetLineSummary = (GridView)grBudgetLineSummary.GetViewAt(grBudgetLineSummary.PointToClient(Control.MousePosition));
            if (grvBudgetLineSummary == null) return;
            GridHitInfo info = grvBudgetLineSummary.CalcHitInfo(grBudgetLineSummary.PointToClient(Control.MousePosition));
            // Only data cells go on; headers, blank space and the invalid row handle int.MinValue
            // end the method.
            if (!info.InRowCell || info.RowHandle == int.MinValue) return;
            object budgetLine = grvBudgetLineSummary.GetRow(info.RowHandle);
            GridColumn grdCol = info.Column;
            IObjectSpace os = Application.CreateObjectSpace();
            if (grdCol.Name.Equals("CompanyCode"))
            {
                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator(nameof(Creditors.CompanyCode), ((CreditorPurchasesAndBudgetResult)budgetLine).CompanyCode));
                
            }
            
            // The name is matched exactly as spelled. Like CompanyCode, it opens the creditor
            // found by company code.
            if(grdCol.Name.Equals("Transcations"))
            {
                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator(nameof(Creditors.CompanyCode), ((CreditorPurchasesAndBudgetResult)budgetLine).CompanyCode));
            }
            if (grdCol.Name.Contains("Month"))
            {
                
                    string docType = ((CreditorPurchasesAndBudgetResult)budgetLine).DocType;
                    int monthsCount = ((CreditorPurchasesAndBudgetResult)budgetLine).months;
                // The column Name only needs to contain "Month", but the month is read from the
                // Caption. The caption must be an English abbreviation such as "Jan", or
                // ParseExact throws FormatException.
                string monthName = grdCol.Caption.ToString();
                    int monthNum = DateTime.ParseExact(monthName, "MMM", CultureInfo.InvariantCulture).Month;
                    int year = ((CreditorPurchasesAndBudgetResult)budgetLine).years;

                    // A month later than the row's months value belongs to the previous year. With
                    // years = 2024 and months = 3, "Feb" stays in 2024 with 29 days, while "Nov"
                    // gives 11 > 3, so the year becomes 2023 with 30 days.
                    if (monthNum > monthsCount)
                        year--;
                    int days = DateTime.DaysInMonth(year, monthNum);
                    // The dates are built as day-MMM-year text and parsed with the invariant
                    // culture so the user's locale cannot change them. For the "Nov" example this
                    // gives 1-Nov-2023 to 30-Nov-2023.
                    string monthStartDate = "1-" + monthName + "-" + year;
                    string monthEndDate = days + "-" + monthName + "-" + year;
                    DateTime startDate = DateTime.Parse(monthStartDate, CultureInfo.InvariantCulture);
                    DateTime endDate = DateTime.Parse(monthEndDate, CultureInfo.InvariantCulture);
                    Creditors creditor = os.FindObject<Creditors>(new BinaryOperator(nameof(Creditors.CompanyCode), ((CreditorPurchasesAndBudgetResult)budgetLine).CompanyCode));
                    // Doc types other than "Purchases" and "Budget" fall through and show nothing.
                    if (docType == "Purchases")
                    {
                        IReportModel rModel;
                        rModel = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Master.BillsListing");
                    // The date range is the chosen month. The creditor range starts and ends at
                    // the row's code, so only that creditor's bills are listed.
                    rModel.FilterParams["DocDate"].StartValue = startDate;
                    rModel.FilterParams["DocDate"].EndValue = endDate;
                    rModel.FilterParams["Creditor.CompanyCode"].StartValue = ((CreditorPurchasesAndBudgetResult)budgetLine).CompanyCode;
                    rModel.FilterParams["Creditor.CompanyCode"].EndValue = ((CreditorPurchasesAndBudgetResult)budgetLine).CompanyCode;
                    rModel.FilterParams["Creditor.CompanyCode"].Included = true;
                    ReportServiceHelper.ShowReportFilterForm(rModel, true);
                    }
                    if (docType == "Budget")
                    {
                    // Opens the view with id MonthlyBudget_ListView and passes the adjusted year
                    // as text, so a "Nov" click from the example sends "2023".
                    ViewHelper.ProcessShortcut("MonthlyBudget_ListView", year.ToString());
                    
                    }
            }

        }

        private void ZoomInCreditorPurchasesAndBudgetController_InquiryBegin(object sender, EventArgs e)
        {
            // Checks the view's current object against the validation rules registered for the
            // Save context.
            Validator.RuleSet.Validate(View.ObjectSpace, View.CurrentObject, ContextIdentifier.Save);
        }

        public SimpleAction ZoomInCreditorPurchasesAndBudgets
        {
            get { return _ZoomInCreditorPurchasesAndBudget; }
        }
    }
}
