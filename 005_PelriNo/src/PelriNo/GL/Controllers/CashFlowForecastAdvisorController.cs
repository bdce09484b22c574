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
    /// Inquiry of the cash flow forecast advisor: fills the forecast of ColumnNumber periods from
    /// its date, then names the columns after the periods' dates.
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
            advisor.FillData(((XPObjectSpace)ObjectSpace).Session, true);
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
