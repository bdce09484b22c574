/*
 * A field filter reports its field name, a checked flag, two values and a selected value
 * collection, and returns a DevExpress CriteriaOperator from GetCriteria. IFieldFilterInfo adds a
 * caption, a lookup field and a settable editor type.
 */
using SYSAVEL.ERP.Sys.Plugin.Interfaces;
using DevExpress.Data.Filtering;
using System;
namespace PelriNo.Common.Filtering
{
    public interface IFieldFilter
    {
        string FieldName { get; }
        bool Checked { get; }
        object Value1 { get; }
        object Value2 { get; }
        ValueCollection SelectedValues { get; }
        CriteriaOperator GetCriteria();
    }
    public interface IFieldFilterInfo : IFieldFilter
    {
        string Caption { get; }
        ILookUpField LookUpField { get; }
        Type EditorType { get; set; }
    }
}
