using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier aging as of AsOfDate, in monthly columns; suppliers with nothing outstanding are
    /// left out unless IncludeZero is set.
    /// </summary>
    public class CreditorAgingFilter : CreditorReportFilter
    {
        public CreditorAgingFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
            AsOfDate = DateTime.Today;
        }

        public DateTime AsOfDate { get; set; }

        public bool IncludeZero { get; set; }

        /// <summary>
        /// Captions of the aging columns Value1..ValueN, the first being AsOfDate's month.
        /// </summary>
        public string[] Months { get; private set; } = new string[0];

        protected virtual int MonthCount
        {
            get { return 6; }
        }

        public void UpdateMonthCaptions()
        {
            Months = new string[MonthCount];
            for (int i = 0; i < MonthCount; i++)
                Months[i] = AsOfDate.AddMonths(-i).ToString("MMM yyyy");
        }

        public override CriteriaOperator GetCriteria()
        {
            return CriteriaOperator.And(base.GetCriteria(),
                IncludeZero ? null : new BinaryOperator("Balance", 0m, BinaryOperatorType.NotEqual));
        }
    }
}
