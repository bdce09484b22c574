/*
 * Reorders and renames the month columns of a creditor purchases-and-budget inquiry result each
 * time an inquiry starts. The filter object in the detail view raises InquiryBegin; the handler
 * validates it with the Save rules, has it refresh its month captions, then writes those captions
 * into the column model of the list shown by the InquiryResult editor of the enclosing detail
 * view. Column work happens only when this view sits in a nested frame.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Validation;
using PelriNo.Report.Editors;
using PelriNo.Report.Interfaces;
using SYSAVEL.ERP.Reports.Creditors.Filters;
using System;
using System.Linq;

namespace PelriNo.AP.Controllers
{
    public class CreditorPurchasesAndBudgetController : ObjectViewController<DetailView, CreditorPurchasesAndBudgetFilter>
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            if (View.CurrentObject is INotifyReportInquiry) ((INotifyReportInquiry)View.CurrentObject).InquiryBegin += MonthlyCreditorPurchasesAndBudgetController_InquiryBegin;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (View.CurrentObject is INotifyReportInquiry) ((INotifyReportInquiry)View.CurrentObject).InquiryBegin -= MonthlyCreditorPurchasesAndBudgetController_InquiryBegin;
        }

        private void MonthlyCreditorPurchasesAndBudgetController_InquiryBegin(object sender, EventArgs e)
        {
            // If validation throws, the captions and columns below are left unchanged.
            Validator.RuleSet.Validate(View.ObjectSpace, View.CurrentObject, ContextIdentifier.Save);
            if (View.CurrentObject is CreditorPurchasesAndBudgetFilter) (View.CurrentObject as CreditorPurchasesAndBudgetFilter).UpdateMonthCaption(12);
            UpdateColumnCaptions();
        }

        private void UpdateColumnCaptions()
        {
            if (Frame is NestedFrame)
            {
                var detailView = ((NestedFrame)Frame).ViewItem.View as DetailView;
                if (detailView != null)
                {
                    InquiryResultPropertyEditor inquiryResult = detailView.FindItem("InquiryResult") as InquiryResultPropertyEditor;
                    if (inquiryResult == null) return;
                    // Creating the control when it is missing is what gives the editor a Frame
                    // holding the result list view.
                    if (inquiryResult.Control == null) inquiryResult.CreateControl();
                    if (inquiryResult.Frame != null)
                    {
                        var l = inquiryResult.Frame.View as ListView;
                        var listEditor = l.Editor as ColumnsListEditor;
                        if (listEditor != null)
                        {
                            // Saves the control's current layout into the model first, so the
                            // later ApplyModel starts from what is on screen.
                            listEditor.SaveModel();
                            var filter = View.CurrentObject as CreditorPurchasesAndBudgetFilter;
                            var report = View.CurrentObject as CreditorPurchasesAndBudgetFilter;
                            int index = 1;

                            // Walks Monthss backwards while numbering columns from 1: with three
                            // months, entry 2 gets index 1, entry 1 index 2 and entry 0 index 3,
                            // so the last month shows first. cMonthss must be at least as long as
                            // Monthss, and every Month column it names must exist in the model.
                            for (int month = filter.Monthss.Count(); month > 0; month--)
                            {
                                listEditor.Model.Columns["Month" + report.cMonthss[month - 1].ToString() + ""].Index = index;
                                listEditor.Model.Columns["Month" + report.cMonthss[month - 1].ToString() + ""].Caption = filter.Monthss[month - 1];
                                index++;
                            }

                            // The model is pushed back only when a control exists to receive it.
                            if (listEditor.Control != null) listEditor.ApplyModel();
                        }
                    }
                }
            }
        }

    }
}
