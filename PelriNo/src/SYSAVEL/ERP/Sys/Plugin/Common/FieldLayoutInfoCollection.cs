/*
 * Holds an ordered list of FieldLayoutInfo entries that describe fields, with helper methods that
 * build entries from a field name and preset editability, visibility and numeric format. Entries
 * can be looked up by position or by Name. DefaultFieldName is carried with the list but not used
 * by the collection itself.
 */
using System;
using System.Collections;

namespace SYSAVEL.ERP.Sys.Plugin.Common
{
    public class FieldLayoutInfoCollection : CollectionBase
    {
        public string DefaultFieldName { get; set; }

        public FieldLayoutInfo Add(string fieldName, string caption = null)
        {
            FieldLayoutInfo field = new FieldLayoutInfo(fieldName, caption);
            this.List.Add(field);

            return field;
        }

        /// <summary>
        /// The flag is inverted: passing true makes the field non-editable.
        /// </summary>
        public FieldLayoutInfo Add(string fieldName, bool readOnly)
        {
            FieldLayoutInfo field = new FieldLayoutInfo(fieldName, null);
            field.AllowEdit = readOnly ? false : true;
            this.List.Add(field);

            return field;
        }

        public FieldLayoutInfo AddReadOnlyCurrencyField(string fieldName)
        {
            return AddCurrencyField(fieldName, false, true);
        }

        public FieldLayoutInfo AddCurrencyField(string fieldName)
        {
            return AddCurrencyField(fieldName, true, true);
        }

        /// <summary>
        /// Currency fields get numeric format n2, two decimals with group separators, so 1234.5
        /// shows as 1,234.50 in an English culture.
        /// </summary>
        public FieldLayoutInfo AddCurrencyField(string fieldName, bool allowEdit, bool visible)
        {
            FieldLayoutInfo field = new FieldLayoutInfo(fieldName, null);
            field.FormatType = DevExpress.Utils.FormatType.Numeric;
            field.FormatString = "n2";
            field.AllowEdit = allowEdit;
            field.Visible = visible;
            this.List.Add(field);

            return field;
        }

        public FieldLayoutInfo Insert(int index, FieldLayoutInfo field)
        {
            this.List.Insert(index, field);

            return field;
        }

        public FieldLayoutInfo Insert(int index, string fieldName, string caption = null)
        {
            FieldLayoutInfo field = new FieldLayoutInfo(fieldName, caption);
            this.List.Insert(index, field);

            return field;
        }

        /// <summary>
        /// Each name is added with a null caption through the first Add overload.
        /// </summary>
        public void AddRange(params string[] fieldNames)
        {
            foreach (string s in fieldNames)
                this.Add(s);
        }

        /// <summary>
        /// Adds the same FieldLayoutInfo instances, not copies, so later changes to an entry show
        /// in both collections. A null collection adds nothing.
        /// </summary>
        public void AddRange(FieldLayoutInfoCollection layoutInfo)
        {
            if (layoutInfo != null)
            {
                foreach (FieldLayoutInfo f in layoutInfo)
                    this.Add(f);
            }
        }

        public FieldLayoutInfo Add(FieldLayoutInfo field)
        {
            this.List.Add(field);
            return field;
        }

        public void Remove(FieldLayoutInfo field)
        {
            this.List.Remove(field);
        }

        public FieldLayoutInfo this[int index]
        {
            get { return this.List[index] as FieldLayoutInfo; }
        }

        /// <summary>
        /// A linear scan returns the first entry whose Name matches exactly, or null when none
        /// does. With duplicate names, later entries are never found.
        /// </summary>
        public FieldLayoutInfo this[string name]
        {
            get
            {
                foreach (FieldLayoutInfo field in this.List)
                {
                    if (field.Name == name)
                        return field;
                }

                return null;
            }
        }

        public int IndexOf(FieldLayoutInfo field)
        {
            return this.List.IndexOf(field);
        }
    }
}
