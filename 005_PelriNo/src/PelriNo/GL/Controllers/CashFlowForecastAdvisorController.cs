using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.BO.GL;
using PelriNo.Enums;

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
            DateTime from = advisor.Date;
            for (int column = 0; column < advisor.ColumnNumber; column++)
            {
                DateTime next = NextPeriod(from, advisor.Frequency);
                asOfDate[column, 0] = from;
                asOfDate[column, 1] = next.AddDays(-1);
                from = next;
            }
            View.Refresh();
            UpdateInquiryColumnCaption(asOfDate);
            FocusInquiryControl();
        }

        private static DateTime NextPeriod(DateTime date, ForecastFrequency frequency)
        {
            switch (frequency)
            {
                case ForecastFrequency.Daily: return date.AddDays(1);
                case ForecastFrequency.Weekly: return date.AddDays(7);
                case ForecastFrequency.BiWeekly: return date.AddDays(14);
                case ForecastFrequency.Quarterly: return date.AddMonths(3);
                case ForecastFrequency.HalfYearly: return date.AddMonths(6);
                case ForecastFrequency.Yearly: return date.AddYears(1);
                default: return date.AddMonths(1);
            }
        }

        protected abstract void PromptWarningObjectModified();

        protected abstract void UpdateInquiryColumnCaption(DateTime?[,] asOfDate);

        protected abstract void FocusInquiryControl();
    }
}
