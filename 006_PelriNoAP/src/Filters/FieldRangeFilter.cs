using System;
using DevExpress.Data.Filtering;
using PelriNo.Common.Filtering;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// A listing filter on one field: the rows whose value lies from Value1 to Value2, or is one of
    /// SelectedValues when any are picked. An empty bound leaves that side open; a date bound
    /// Value2 takes in the whole day.
    /// </summary>
    public class FieldRangeFilter : IFieldFilter
    {
        public FieldRangeFilter(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; private set; }

        public object Value1 { get; set; }

        public object Value2 { get; set; }

        public ValueCollection SelectedValues { get; } = new ValueCollection();

        public bool Checked
        {
            get { return Value1 != null || Value2 != null || SelectedValues.Count > 0; }
        }

        public CriteriaOperator GetCriteria()
        {
            if (SelectedValues.Count > 0)
                return new InOperator(FieldName, SelectedValues);
            return CriteriaOperator.And(
                Value1 == null ? null : new BinaryOperator(FieldName, Value1, BinaryOperatorType.GreaterOrEqual),
                Value2 == null ? null : Value2 is DateTime
                    ? new BinaryOperator(FieldName, ((DateTime)Value2).Date.AddDays(1), BinaryOperatorType.Less)
                    : new BinaryOperator(FieldName, Value2, BinaryOperatorType.LessOrEqual));
        }
    }
}
