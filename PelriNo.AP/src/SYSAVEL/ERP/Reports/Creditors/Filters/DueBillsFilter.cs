/*
 * Adds a due-date cutoff and an optional age test to the base creditor criteria.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Bills due by AsOfDate; with AgeMoreThan set, only those more than AgeMoreThanValue days old.
    /// </summary>
    public class DueBillsFilter : CreditorReportFilter
    {
        public DueBillsFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
            AsOfDate = DateTime.Today;
        }

        public DateTime AsOfDate { get; set; }

        public bool AgeMoreThan { get; set; }

        public int AgeMoreThanValue { get; set; }

        public override CriteriaOperator GetCriteria()
        {
            // Date.AddDays(1) with Less keeps bills due at any time on AsOfDate's day; Greater is
            // strict, so AgeMoreThanValue 30 excludes age 30; with AgeMoreThan false the null
            // operand adds nothing.
            return CriteriaOperator.And(base.GetCriteria(),
                new BinaryOperator("DueDate", AsOfDate.Date.AddDays(1), BinaryOperatorType.Less),
                AgeMoreThan ? new BinaryOperator("Age", AgeMoreThanValue, BinaryOperatorType.Greater) : null);
        }
    }
}
