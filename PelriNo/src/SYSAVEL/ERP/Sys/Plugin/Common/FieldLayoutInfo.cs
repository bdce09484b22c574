/*
 * Describes how one data field is shown and edited in a layout; the constructor gives Name and
 * FieldName the same value and makes the field visible, editable and browsable. Caption falls back
 * to a split form of FieldName when no caption or an empty one is set, and ToString returns
 * FieldName.
 */
using DevExpress.Data.Helpers;
using DevExpress.Utils;
using System;

namespace SYSAVEL.ERP.Sys.Plugin.Common
{
    public class FieldLayoutInfo
    {
        private string _caption;

        public FieldLayoutInfo(string fieldName, string caption = null)
        {
            Name = FieldName = fieldName;
            Caption = caption;
            Visible = true;
            AllowEdit = true;
            Browsable = true;
        }

        public bool Browsable { get; set; }
        public Type EditorType { get; set; }
        public string Name { get; set; }
        public string FieldName { get; set; }

        public string Caption
        {
            get
            {
                // The fallback is computed on every read, so changing FieldName later also changes
                // the default caption.
                if (string.IsNullOrEmpty(_caption))
                    return SplitStringHelper.SplitPascalCaseString(FieldName);
                else
                    return _caption;
            }
            set { _caption = value; }
        }

        public bool Visible { get; set; }
        public bool AllowEdit { get; set; }
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }

        public override string ToString()
        {
            return this.FieldName;
        }
    }
}
