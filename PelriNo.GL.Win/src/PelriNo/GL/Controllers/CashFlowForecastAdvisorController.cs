using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.BO.GL;
using PelriNo.GL.Filters;

namespace PelriNo.GL.Controllers
{
    /// <summary>
    /// Inquiry of the cash flow forecast advisor: lays out the forecast rows (balance brought
    /// forward, inflows, expenses, available, outflows, balance carried forward) and rolls each
    /// period's closing balance into the next, then names the ColumnNumber columns after the
    /// periods' dates from the advisor's date.
    /// </summary>
    public abstract class CashFlowForecastAdvisorController : ViewController<DetailView>
    {
        protected CashFlowForecastAdvisorController()
        {
            TargetObjectType = typeof(CashFlowForecastAdvisor);
            var inquiry = new SimpleAction(this, "CashFlowForecastAdvisorInquiry", PredefinedCategory.View) { Caption = "Inquiry" };
            inquiry.Execute += (s, e) => Inquiry();
        }

        protected CashFlowForecastAdvisor ViewCurrentObject => (CashFlowForecastAdvisor)View.CurrentObject;

        private void Inquiry()
        {
            if (ObjectSpace.IsModified)
                PromptWarningObjectModified();
            var advisor = ViewCurrentObject;
            var session = ((XPObjectSpace)ObjectSpace).Session;
            advisor.InquiryData.Clear();
            foreach (var type in new[] { "BALANCE", "INFLOWS", "EXPENSES", "AVAILABLE", "OUTFLOWS", "BALANCECF" })
                advisor.InquiryData.Add(CashFlowForecastAdvisor.GetEmptyForecastMaster(session, type));
            CashFlowForecastAdvisor.UpdateInquiryMasterDataValue(advisor.InquiryData);
            var asOfDate = new DateTime?[advisor.ColumnNumber, 2];
            CashFlowForecastStatementFilter.GetForecastAsOfDate(advisor.Date, advisor.Frequency, advisor.ColumnNumber, asOfDate);
            View.Refresh();
            UpdateInquiryColumnCaption(asOfDate);
            FocusInquiryControl();
        }

        protected abstract void PromptWarningObjectModified();

        protected abstract void UpdateInquiryColumnCaption(DateTime?[,] asOfDate);

        protected abstract void FocusInquiryControl();
    }
}
