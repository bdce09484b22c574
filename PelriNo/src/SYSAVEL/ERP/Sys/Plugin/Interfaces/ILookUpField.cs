/*
 * Describes a lookup column: which field it fills, which table or SQL supplies the choices, and
 * which fields give the stored value and the shown text. It also covers how the list is filtered
 * and searched, its null value and text, and handlers for refreshing the list and opening a
 * maintenance form.
 */
using System;
using System.ComponentModel;
using PelriNo.Common;

namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface ILookUpField
    {
        string FieldName { get; set; }
        string LookupTable { get; set; }
        string ValueField { get; set; }
        string DisplayField { get; set; }
        string FilterText { get; set; }
        object NullValue { get; set; }
        EventHandler RefreshDataHandler { get; set; }
        EventHandler MaintainFormHandler { get; set; }
        string PopupFilterString { get; set; }
        string PrimarySearchField { get; set; }
        string SecondarySearchField { get; set; }
        string LayoutName { get; set; }
        Type ReferenceType { get; }

        IBindingList LookUpSource { get; set; }
        string LookupSql { set; get; }
        string MaintenanceFormName { set; get; }
        string NullText { set; get; }
        string Caption { set; get; }
        TableType Table { set; get; }
        bool UseDefaultValue { set; get; }
        /// <summary>
        /// AllowFreeText and ReferenceType have no setters, unlike most settings here, so the
        /// implementation decides them rather than configuration code.
        /// </summary>
        bool AllowFreeText { get; }
        Common.FieldLayoutInfoCollection LayoutInfo { get; }
        void RefreshLookUpSource();
        object GetColumnValueByKey(object keyValue, string column);
    }
}
