/*
 * Runs on the main window and shows alert messages through the default messaging service when that
 * service supports alerts. On activation it subscribes to the window's TemplateChanged event,
 * keeps the template's Form, and subscribes to the form's Shown event. Deactivation removes these
 * subscriptions. The check methods each test one condition and, when it holds, raise an alert
 * whose review action opens a list view or a prefilled report. One check counts debtors with an
 * undefined GST registration. Others cover the next GST filing date, outstanding delivery orders,
 * and customer invoices or supplier bills outstanding six months or more without open bad-debt
 * relief.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Core;
using DevExpress.Xpo;
using PelriNo.BO.AR;
using PelriNo.Sys;
using PelriNo.Sys.Helpers;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelriNo.Base.Win.Core.Messaging;
using PelriNo.Report;
using PelriNo.Report.Filters;
using PelriNo.Report.Helpers;
using PelriNo.GST.BO;
using PelriNo.BO.GST;
using System.Linq;
using SYSAVEL.ERP.Sys.Plugin.Base;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using System.Data;
using PelriNo.Common.Models;

namespace PelriNo.GST.Win.Controllers {
    class GSTRemindersController : WindowController {
        /// <summary>
        /// Null when the default messaging does not implement IAlertMessaging; in that case no
        /// events are subscribed, and the check methods need it to be set before they run.
        /// </summary>
        private IAlertMessaging _AlertMessaging;

        public GSTRemindersController() {
            this.TargetWindowType = WindowType.Main;
        }

        protected override void OnDeactivated() {
            base.OnDeactivated();
            // Events are only subscribed when alert messaging exists, so there is nothing to
            // remove without it.
            if(_AlertMessaging == null)
                return;

            // Unsubscribing with a new delegate over the same method removes the earlier
            // subscription, because delegates compare by target and method.
            Window.TemplateChanged -= new EventHandler(window_TemplateChanged);

            if(_mainForm != null) {
                _mainForm.Shown -= new EventHandler(MainForm_Shown);
                _mainForm = null;
            }
        }

        protected override void OnActivated() {
            base.OnActivated();

            WinWindow win = (WinWindow)Window;
            // Must be read before the subscription below, since the subscription depends on it.
            _AlertMessaging = Messaging.DefaultMessaging as IAlertMessaging;

            if(_AlertMessaging != null)
                win.TemplateChanged += new EventHandler(window_TemplateChanged);
        }

        /// <summary>
        /// The main form of the current window template; it is set on each template change and used
        /// to marshal background results back to the UI thread.
        /// </summary>
        Form _mainForm;

        private void window_TemplateChanged(object sender, EventArgs e) {
            // The template may not be a Form, in which case no Shown handler is attached.
            _mainForm = Window.Template as Form;
            if(_mainForm != null) {
                _mainForm.Shown += new EventHandler(MainForm_Shown);
            }
        }


        private void MainForm_Shown(object sender, EventArgs e) {
        }

        /// <summary>
        /// Runs only when the AR customer module is enabled. The count runs on a background worker
        /// so the UI thread does not wait on the query.
        /// </summary>
        private void CheckUndefinedCustomers() {
            //Check whether customer module activated
            if(SysaVelModuleHelper.IsModuleEnabled(ModuleValue.ARCustomer))
            {
                // Shared by the worker and its completion handler; RunWorkerCompleted fires after
                // DoWork returns, so it reads the final count.
                int undefinedCount = 0;

                //using backgroundtask to run the check
                BackgroundWorker bwDebtors = new BackgroundWorker();
                bwDebtors.DoWork += (s, e) => {
                    //NOTE: Do job for extract on undefined debtor, as command scalar
                    using(DevExpress.ExpressApp.IObjectSpace os = this.Application.CreateObjectSpace()) {
                        Session session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)os).Session;
                        // Counts debtors whose GSTRegTag is NULL or the literal 'UNDEFINED';
                        // COUNT(*) always returns one row, so the cast gets a number.
                        undefinedCount = (int)session.ExecuteScalar(@"SELECT COUNT(*) FROM dbo.Debtors WHERE GSTRegTag IS NULL OR GSTRegTag = 'UNDEFINED'");
                    }
                };

                bwDebtors.RunWorkerCompleted += (s, e) => {
                    // No alert when every debtor has a defined tag.
                    if(undefinedCount <= 0)
                        return;
                    var msg = $"To claim a bad debt of the outstanding invoices of a customer, the customer must be a GST registered person. There are {undefinedCount} undefined GST registered's customer(s).";

                    // The alert is shown through the main form's Invoke so that it runs on the
                    // form's UI thread; this needs _mainForm to be set.
                    _mainForm.Invoke(new Action(() => {
                        _AlertMessaging.ShowAlert("Undefined GST Customers", msg, reviewHandler);
                    }));
                };

                bwDebtors.RunWorkerAsync();

                // A local function used as the alert's review action; it opens a Debtors list view
                // filtered to the undefined tags in a new object space.
                void reviewHandler()
                {
                    var xafApp = GlobalData.Application;
                    var os = xafApp.CreateObjectSpace();

                    DevExpress.ExpressApp.ListView lvDebtors = xafApp.CreateListView(os, typeof(Debtors), true);
                    lvDebtors.CollectionSource.SetCriteria("GSTRegTagUndefined", "IsNull(GSTRegTagValue) Or GSTRegTagValue = 'UNDEFINED'");

                    // The list view is shown from this controller's frame.
                    xafApp.ShowViewStrategy.ShowView(new ShowViewParameters(lvDebtors), new ShowViewSource(this.Frame, null));
                }
            }
        }

        /// <summary>
        /// Runs only when both the AR customer and GST modules are enabled. It alerts when the next
        /// filing date is zero to seven days away.
        /// </summary>
        private void CheckSubmissionDate() {
            if(SysaVelModuleHelper.IsModuleEnabled(ModuleValue.ARCustomer) 
                && SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GST))
            {
                using(var os = Application.CreateObjectSpace()) {
                    var gstSetting = GSTSetting.GetInstance(os);

                    var workingDate = DateTime.Now;
                    // Returns when there is no GST setting, or when an EffectiveDate is set and
                    // lies before now; the reminder is thus given only when the effective date is
                    // unset or not yet past.
                    if(gstSetting == null || (gstSetting.EffectiveDate > DateTime.MinValue && gstSetting.EffectiveDate < workingDate))
                        return;
                    
                    // TimeSpan.Days truncates toward zero. Three days and 20 hours ahead gives 3,
                    // and eight days ahead gives 8, which is skipped. Twelve hours in the past
                    // gives 0, which shows the "today" message.
                    var reminderDays = (gstSetting.NextFilingDate - workingDate).Days;

                    if(reminderDays < 0 || reminderDays > 7)
                        return;

                    var message = $"Your next GST submission is after {reminderDays} days({gstSetting.NextFilingDate.ToShortDateString()})";

                    if(reminderDays == 0)
                        message = "Your GST submission is set to today. Please prepare your GST Return Files ASAP";

                    Action reviewGST = () => {
                        ViewHelper.ShowListView<TaxReturns>();
                    };


                    // Uses _AlertMessaging without a null check, so it must be called only after
                    // activation found alert messaging.
                    _AlertMessaging.ShowAlert("GST Submission  Reminder", message, reviewGST);
                }
            }
        }

        private void Check21DaysDO() {
            // The cutoff is the current working date plus seven days; both the inquiry and the
            // report's end date use this same value.
            var outstandingDate = GlobalData.AccountDate.CurrentWorkingDate.AddDays(7d);
            var docids = OutstandingDeliveryOrderInquiry.Get21DaysOutstandingDO(outstandingDate);

            Action reviewDO = () => {
                // The report's DocumentDate filter is set to an open start and this cutoff as the
                // end, so the report lists the same range the inquiry counted.
                var report = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Sales.Files.Main.OutstandingDeliveryOrders");

                report.FilterParams["DocumentDate"].StartValue = null;
                report.FilterParams["DocumentDate"].EndValue = outstandingDate;

                ReportServiceHelper.ShowReportFilterForm(report, true);
            };

            // The alert appears only when the inquiry returns at least one document.
            if(docids.Count > 0) {
                _AlertMessaging.ShowAlert("Outstanding DO(21-days Rule)", $"You still have {docids.Count} pending DO to be transferred to sales invoice. DO aged more than 21 days will not be able to transferred to sales invoice anymore.", reviewDO);

            }
        }
        /// <summary>
        /// Checks customer documents at the current working date. When any qualify, it raises an
        /// alert whose review opens the outstanding invoices report with matching filters.
        /// </summary>
        private void CheckOutstandingCustomers() {
            var outstandingDate = GlobalData.AccountDate.CurrentWorkingDate;
            bool anyInvoice = Has6MonthsOutstandingInvoices(outstandingDate);

            Action reviewOutstandingInvoices = () => {
                var report = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Debtors.Files.Main.OutstandingInvoices");

                // These filter values mirror the query's rules: six outstanding months, the INV,
                // DN and JV types, and documents not marked as bad debt.
                report.FilterParams["Date"].StartValue = outstandingDate;
                report.OptionParams[ReportParamField.OutstandingMonths.ToString()].StartValue = 6;
                report.OptionParams[ReportParamField.OutstandingMonths.ToString()].Included = true;
                report.OptionParams["DocType"].StartValue = "INV, DN, JV";
                report.OptionParams["IsBadDebt"].StartValue = false;

                ReportServiceHelper.ShowReportFilterForm(report, true);
            };

            if(anyInvoice)
            {
                _AlertMessaging.ShowAlert("Outstanding Invoices(More than 6 months)", $"There are outstanding invoices from your customers that longer than 6 months, your company has the option to process the Bad Debts Relief and claim back the GST!", reviewOutstandingInvoices);
            }
        }
        /// <summary>
        /// Mirrors CheckOutstandingCustomers for the creditor side, using the bills query and the
        /// outstanding bills report.
        /// </summary>
        private void CheckOutstandingSuppliers() {
            //NOTE: check at the current date, the outstanding bills older than 6 months
            var outstandingDate = GlobalData.AccountDate.CurrentWorkingDate;
            bool anyBill = Has6MonthsOutstandingBills(outstandingDate);

            Action reviewOutstandingBills = () => {
                var report = ReportTypesInfo.FindReport("SYSAVEL.ERP.Reports.Creditors.Files.Main.OutstandingBills");
                
                report.FilterParams["Date"].StartValue = outstandingDate;
                report.OptionParams[ReportParamField.OutstandingMonths.ToString()].StartValue = 6;
                report.OptionParams[ReportParamField.OutstandingMonths.ToString()].Included = true;
                // BILL replaces INV here, matching the document types the bills query selects.
                report.OptionParams["DocType"].StartValue = "BILL, DN, JV";
                report.OptionParams["IsBadDebt"].StartValue = false;
                
                ReportServiceHelper.ShowReportFilterForm(report, true);
            };
            
            if(anyBill)
            {
                _AlertMessaging.ShowAlert("Outstanding Bills(More than 6 months)", $"There are outstanding invoices from your supplier that longer than 6 months, refer to the GST Laws, you are require to process the Bad Debts from Supplier and submit the GST Output Tax, otherwise there might be a penalty to your company!", reviewOutstandingBills);
            }

        }

        /// <summary>
        /// True when the query returns any row: an outstanding INV, DN or JV line dated six months or more before workingDate
        /// that has no open bad-debt relief.
        /// </summary>
        public bool Has6MonthsOutstandingInvoices(DateTime workingDate)
        {
            // A parameterless Session connects through XPO's default data layer settings, not
            // through this application's object spaces.
            using(Session session = new Session()) {
                // BD lists detail ids (invoice, AR debit note or journal lines) whose relief total
                // from non-cancelled relief journals exceeds the total recovered by non-cancelled
                // recover journals. OT lists INV, DN and JV ledger rows, excluding transaction
                // type 8, whose balance minus matched payments is not zero. A JV is matched by
                // TransactionId and other types by DocumentId. The final select keeps rows dated
                // on or before six months back, so exactly six months counts, and drops rows found
                // in BD.
                object anyInvoice = session.ExecuteScalar(@";WITH BD AS(
SELECT FromInvoiceDetailId AS DtlId From BadDebtReliefDetail r1
Join BadDebtRelief b1 On b1.Id = r1.BadDebtReliefId
Join Journals j1 On j1.Id = b1.JournalId
Left Join BadDebtRecoverDetail r2 On r2.FromJournalDetailId = r1.JournalDetailId
Left Join BadDebtRecover b2 On b2.Id = r2.BadDebtRecoverId
Left Join Journals j2 On j2.Id = b2.JournalId
Where FromInvoiceDetailId is not null And j1.IsCancelled = 0 And ISNULL(j2.IsCancelled, 0) = 0
Group by FromInvoiceDetailId
Having SUM(r1.ReliefAmount) > ISNULL(SUM(r2.RecoverAmount), 0)
Union
Select FromARDNDetailId From BadDebtReliefDetail r1
Join BadDebtRelief b1 On b1.Id = r1.BadDebtReliefId
Join Journals j1 On j1.Id = b1.JournalId
Left Join BadDebtRecoverDetail r2 On r2.FromJournalDetailId = r1.JournalDetailId
Left Join BadDebtRecover b2 On b2.Id = r2.BadDebtRecoverId
Left Join Journals j2 On j2.Id = b2.JournalId
Where FromARDNDetailId is Not null And j1.IsCancelled = 0 And ISNULL(j2.IsCancelled, 0) = 0
Group by FromARDNDetailId
Having SUM(r1.ReliefAmount) > ISNULL(SUM(r2.RecoverAmount), 0)
Union
Select r1.FromJournalDetailId From BadDebtReliefDetail r1
Join BadDebtRelief b1 On b1.Id = r1.BadDebtReliefId
Join Journals j1 On j1.Id = b1.JournalId
Left Join BadDebtRecoverDetail r2 On r2.FromJournalDetailId = r1.JournalDetailId
Left Join BadDebtRecover b2 On b2.Id = r2.BadDebtRecoverId
Left Join Journals j2 On j2.Id = b2.JournalId
Where r1.FromJournalDetailId is Not null And j1.IsCancelled = 0 And ISNULL(j2.IsCancelled, 0) = 0
Group by r1.FromJournalDetailId
Having SUM(r1.ReliefAmount) > ISNULL(SUM(r2.RecoverAmount), 0))

,OT AS(
SELECT
L.DocumentId, L.DocType, L.DocumentDate, L.TransactionId 
FROM dbo.FN_GetARLedger(null,@date,0,0) L 
LEFT JOIN 
(
SELECT ARTranId AS MatchedId, 
Cast(SUM(-Amount) as numeric(28,2)) AS Paid
FROM dbo.FN_GetARMatched(@date)
GROUP BY ARTranId
UNION
SELECT PayForId AS MatchedId, 
Cast(SUM(Amount) as numeric(28,2)) AS Paid
FROM dbo.FN_GetARMatched(@date) ARM
GROUP BY ARM.PayForId
) ARM ON (L.DocType = 'JV' AND L.TransactionId = ARM.MatchedId) OR L.DocumentId = ARM.MatchedId
WHERE L.TransactionTypeId != 8 and DocType in ('INV', 'DN', 'JV')
AND ISNULL(L.Balance,0) - ISNULL(ARM.Paid,0) <> 0)

Select TOP 1 DocumentId From OT
LEFT JOIN BD ON OT.TransactionId = BD.DtlId
Where DocumentDate <= DATEADD(month, -6, @date)
And BD.DtlId IS NULL", new string[] { "@date" }, new object[] { workingDate });
                // ExecuteScalar returns the first column of the first row, or null when no row
                // matches, so non-null means at least one such document.
                return anyInvoice != null;
            }
        }

        /// <summary>
        /// Same structure as the invoice query on the AP side. Bills, AP debit notes and journal
        /// lines form BD, and BILL, DN and JV ledger rows form OT.
        /// </summary>
        public static bool Has6MonthsOutstandingBills(DateTime workingDate)
        {
            using(Session session = new Session()) {
                // There is no TOP 1 here, but ExecuteScalar still reads only the first value, so
                // the result answers whether any row exists.
                object anyBill = session.ExecuteScalar(@";WITH BD AS(Select FromBillDetailId AS DtlId From BadDebtReliefDetail r1
Join BadDebtRelief b1 On b1.Id = r1.BadDebtReliefId
Join Journals j1 On j1.Id = b1.JournalId
Left Join BadDebtRecoverDetail r2 On r2.FromJournalDetailId = r1.JournalDetailId
Left Join BadDebtRecover b2 On b2.Id = r2.BadDebtRecoverId
Left Join Journals j2 On j2.Id = b2.JournalId
Where FromBillDetailId is not null And j1.IsCancelled = 0 And ISNULL(j2.IsCancelled, 0) = 0
Group by FromBillDetailId
Having SUM(r1.ReliefAmount) > ISNULL(SUM(r2.RecoverAmount), 0)
Union
Select FromAPDNDetailId From BadDebtReliefDetail r1
Join BadDebtRelief b1 On b1.Id = r1.BadDebtReliefId
Join Journals j1 On j1.Id = b1.JournalId
Left Join BadDebtRecoverDetail r2 On r2.FromJournalDetailId = r1.JournalDetailId
Left Join BadDebtRecover b2 On b2.Id = r2.BadDebtRecoverId
Left Join Journals j2 On j2.Id = b2.JournalId
Where FromAPDNDetailId is Not null And j1.IsCancelled = 0 And ISNULL(j2.IsCancelled, 0) = 0
Group by FromAPDNDetailId
Having SUM(r1.ReliefAmount) > ISNULL(SUM(r2.RecoverAmount), 0)
Union
Select r1.FromJournalDetailId From BadDebtReliefDetail r1
Join BadDebtRelief b1 On b1.Id = r1.BadDebtReliefId
Join Journals j1 On j1.Id = b1.JournalId
Left Join BadDebtRecoverDetail r2 On r2.FromJournalDetailId = r1.JournalDetailId
Left Join BadDebtRecover b2 On b2.Id = r2.BadDebtRecoverId
Left Join Journals j2 On j2.Id = b2.JournalId
Where r1.FromJournalDetailId is Not null And j1.IsCancelled = 0 And ISNULL(j2.IsCancelled, 0) = 0
Group by r1.FromJournalDetailId
Having SUM(r1.ReliefAmount) > ISNULL(SUM(r2.RecoverAmount), 0))

,OT AS(
SELECT
L.DocumentId, L.DocType, L.DocumentDate, L.TransactionId 
FROM dbo.FN_GetAPLedger(null,@date,0,0,0,-2,-2) L 
LEFT JOIN 
(
SELECT APTranId AS MatchedId, 
SUM(-Amount) AS Paid
FROM dbo.FN_GetAPMatched(@date,0)
GROUP BY APTranId
UNION
SELECT PayForId AS MatchedId, 
SUM(Amount) AS Paid
FROM dbo.FN_GetAPMatched(@date,0)
GROUP BY PayForId
) APM ON (L.DocType = 'JV' AND L.TransactionId = APM.MatchedId) OR L.DocumentId = APM.MatchedId
WHERE L.TransactionTypeId != 8 AND L.DocType in ('BILL', 'DN', 'JV')
AND ISNULL(L.Balance,0) - ISNULL(APM.Paid,0) <> 0)

SELECT DocumentId From OT
LEFT JOIN BD ON OT.TransactionId = BD.DtlId
Where DocumentDate <= DATEADD(month, -6, @date)
And BD.DtlId IS NULL", new string[] { "@date" }, new object[] { workingDate });
                // Non-null means at least one bill, debit note or journal row is outstanding six
                // months or more without open relief.
                return anyBill != null;
            }

        }
    }
}
