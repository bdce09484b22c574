/*
 * Adds a ZoomIn action to the list of creditor purchase and budget results. When the action runs,
 * it finds the grid cell under the mouse pointer and acts on the column clicked. Company and
 * transaction columns open the Creditors detail view for that row's CompanyCode. A month column
 * works out a calendar month from the column caption and the row's year and months values. It then
 * opens the bills-listing report filter for that creditor and month when DocType is "Purchases",
 * or a monthly budget shortcut for that year when DocType is "Budget".
 */
using System;
using System.Windows.Forms;
using ListView = DevExpress.ExpressApp.ListView;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;

using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.AP;
using System.Globalization;
using DevExpress.Data.Filtering;
using PelriNo.Report;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using SYSAVEL.ERP.Reports.Creditors.BO;
using PelriNo.Report.Helpers;
using PelriNo.Sys.Helpers;



namespace PelriNo.AP.Controllers
{
    /// <summary>
    /// The generic base class restricts activation to list views of
    /// CreditorPurchasesAndBudgetResult.
    /// </summary>
    public class ZoomInCreditorPurchasesAndBudget : ObjectViewController<ListView, CreditorPurchasesAndBudgetResult>
    {
        private SimpleAction _ZoomInCreditorPurchasesAndBudget;
        
        public ZoomInCreditorPurchasesAndBudget()
        {
            TargetObjectType = typeof(CreditorPurchasesAndBudgetResult);

            // The action is created with id "ZoomInCreditorPurchasesAndBudget" and caption
            // "ZoomIn", and its Execute event goes to HandleZoomIn.
            _ZoomInCreditorPurchasesAndBudget = new SimpleAction(this, "ZoomInCreditorPurchasesAndBudget", "ZoomIn");
            _ZoomInCreditorPurchasesAndBudget.Execute += new SimpleActionExecuteEventHandler(_ZoomInCreditorPurchasesAndBudget_Execute);
         
        }

        private void _ZoomInCreditorPurchasesAndBudget_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            HandleZoomIn();
        }

        void HandleZoomIn()
        {
            //to ge the Hit row (selcted object)

            GridListEditor editor = (GridListEditor)View.Editor;
            // The casts assume the list editor is a GridListEditor backed by a GridControl; any
            // other editor type causes an InvalidCastException.
            GridControl gridControl = ((WinColumnsListEditor)editor).Grid;

            // The row is taken from where the mouse pointer is when the action runs, not from the
            // focused or selected row, so the screen position is converted to grid coordinates
            // first.
            GridView view = (GridView)gridControl.GetViewAt(gridControl.PointToClient(Control.MousePosition));

            if (view == null)
            {
                return;
            }
            GridHitInfo hi = view.CalcHitInfo(gridControl.PointToClient(Control.MousePosition));

            // The method stops unless the pointer is over a data cell with a valid row handle.
            // Headers, empty space and group areas do nothing.
            if (!hi.InRowCell || hi.RowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle)
            {
                return;
            }
            
            object selected = view.GetRow(hi.RowHandle);
            GridColumn column = hi.Column;
            IObjectSpace os = Application.CreateObjectSpace();

            //show the related Detail View of Object in poup window
            if (column.Name.Equals("CompanyCode"))
            {

                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator("CompanyCode", ((CreditorPurchasesAndBudgetResult)(selected)).CompanyCode));
            }
            else if (column.Name.Equals("Transcations")){
                // The "Transcations" column opens the same Creditors detail view as CompanyCode,
                // matched on the row's CompanyCode.
                ViewHelper.ShowDetailView<Creditors>(new BinaryOperator("CompanyCode", ((CreditorPurchasesAndBudgetResult)(selected)).CompanyCode));
            }

            else if (column.Name.Contains("Month")) // clicked on a month column
            {
                string docType = ((CreditorPurchasesAndBudgetResult)(selected)).DocType;
                int monthsCount = ((CreditorPurchasesAndBudgetResult)(selected)).months;
                string monthName = column.Caption.ToString();
                
                // The caption must be a three-letter invariant-culture abbreviation such as "Jan";
                // any other text makes ParseExact throw a FormatException.
                int monthNum = DateTime.ParseExact(monthName, "MMM", CultureInfo.InvariantCulture).Month;
                int year = ((CreditorPurchasesAndBudgetResult)(selected)).years;

                // Example: with years 2024 and months 3, a "Nov" column gives 11 > 3, so the year
                // becomes 2023. A "Feb" column gives 2, which is not greater than 3, so it stays
                // 2024.
                if (monthNum > monthsCount)
                {
                    year -= 1;
                }

                // Continuing the example, Nov 2023 has 30 days, so the strings become "1-Nov-2023"
                // and "30-Nov-2023". For Feb 2024, DaysInMonth gives 29.
                int monthDays = DateTime.DaysInMonth(year, monthNum);

                string firstDate = "1-" + monthName + "-" + year;// first day of the month
                string lastDate = monthDays + "-" + monthName + "-" + year;// last day of the month

                // The "d-MMM-yyyy" strings hold English month abbreviations, so they are parsed
                // with the invariant culture.
                DateTime start = DateTime.Parse(firstDate, CultureInfo.InvariantCulture);
                // Both dates parse to midnight, so end is the start of the month's last day, not
                // its end.
                DateTime end = DateTime.Parse(lastDate, CultureInfo.InvariantCulture);

                var creditor = os.FindObject<Creditors>(new BinaryOperator("CompanyCode", ((CreditorPurchasesAndBudgetResult)(selected)).CompanyCode));

                // DocType is compared as an exact, case-sensitive string. Any value other than
                // "Purchases" or "Budget" does nothing.
                if (docType == "Purchases")
                {
                    // get filter parameter name 
                    IReportModel iReportModel = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Master.BillsListing");

                    // The DocDate range is set to the first and last day of the clicked month.
                    iReportModel.FilterParams["DocDate"].StartValue = start;
                    iReportModel.FilterParams["DocDate"].EndValue = end;

                    iReportModel.FilterParams["Creditor.CompanyCode"].StartValue = ((CreditorPurchasesAndBudgetResult)(selected)).CompanyCode;
                    iReportModel.FilterParams["Creditor.CompanyCode"].EndValue = ((CreditorPurchasesAndBudgetResult)(selected)).CompanyCode;
                    // Start and end are both this row's CompanyCode, and Included is set so the
                    // report is limited to this one creditor.
                    iReportModel.FilterParams["Creditor.CompanyCode"].Included = true;


                    //Show filter view
                    ReportServiceHelper.ShowReportFilterForm(iReportModel, true);
                }
                else if(docType == "Budget") {

                    // The budget list shortcut receives the adjusted year as text, so a month
                    // moved into the previous year passes that earlier year.
                    ViewHelper.ProcessShortcut("MonthlyBudget_ListView", year.ToString());
                }

            }
        }

        private void ZoomInCreditorPurchasesAndBudget_InquiryBegin(object sender, EventArgs e)
        {
            Validator.RuleSet.Validate(View.ObjectSpace, View.CurrentObject, ContextIdentifier.Save);
        }

        /// <summary>
        /// Exposes the action created in the constructor so other code can reach it.
        /// </summary>
        public SimpleAction ZoomInCreditorPurchasesAndBudgets
        {
            get { return _ZoomInCreditorPurchasesAndBudget; }
        }
    }
}
