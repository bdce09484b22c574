using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier report filter over a period: also selects the rows dated from DateFrom to DateTo.
    /// Both default to the current month.
    /// </summary>
    public abstract class CreditorPeriodReportFilter : CreditorReportFilter
    {
        protected CreditorPeriodReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
            DateFrom = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            DateTo = DateFrom.AddMonths(1).AddDays(-1);
        }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        /// <summary>
        /// The member of the report's rows that holds the date; null when the rows carry none and
        /// the period only bounds the entries behind them.
        /// </summary>
        protected virtual string DateMember
        {
            get { return "DocDate"; }
        }

        public override CriteriaOperator GetCriteria()
        {
            if (DateMember == null)
                return base.GetCriteria();
            return CriteriaOperator.And(base.GetCriteria(),
                new BinaryOperator(DateMember, DateFrom.Date, BinaryOperatorType.GreaterOrEqual),
                new BinaryOperator(DateMember, DateTo.Date.AddDays(1), BinaryOperatorType.Less));
        }
    }
}
