using System;
using DevExpress.Data.Filtering;
using PelriNo.Common.Filtering;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// A listing filter on one field: the rows whose value lies from Value1 to Value2, or is one of
    /// SelectedValues when any are picked. An empty bound leaves that side open; a date bound
    /// Value2 takes in the whole day. As a report's filter parameter, StartValue and EndValue are
    /// the two bounds, and a filter not Included selects every row.
    /// </summary>
    public class FieldRangeFilter : IFieldFilter, IReportFilterParam
    {
        public FieldRangeFilter(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; private set; }

        public object Value1 { get; set; }

        public object Value2 { get; set; }

        object IReportFilterParam.StartValue
        {
            get { return Value1; }
            set { Value1 = value; }
        }

        object IReportFilterParam.EndValue
        {
            get { return Value2; }
            set { Value2 = value; }
        }

        public bool Included { get; set; } = true;

        public ValueCollection SelectedValues { get; } = new ValueCollection();

        public bool Checked
        {
            get { return Value1 != null || Value2 != null || SelectedValues.Count > 0; }
        }

        public CriteriaOperator GetCriteria()
        {
            if (!Included)
                return null;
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
