/*
 * Narrows the base creditor criteria to bills dated by AsOfDate with a nonzero Outstanding amount.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Bills dated up to AsOfDate that are not fully paid.
    /// </summary>
    public class OutstandingBillsFilter : CreditorReportFilter
    {
        public OutstandingBillsFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
            AsOfDate = DateTime.Today;
        }

        public DateTime AsOfDate { get; set; }

        public override CriteriaOperator GetCriteria()
        {
            // The day after AsOfDate with Less includes its whole day whatever the time; NotEqual
            // zero keeps negative Outstanding values as well as positive ones.
            return CriteriaOperator.And(base.GetCriteria(),
                new BinaryOperator("DocDate", AsOfDate.Date.AddDays(1), BinaryOperatorType.Less),
                new BinaryOperator("Outstanding", 0m, BinaryOperatorType.NotEqual));
        }
    }
}
