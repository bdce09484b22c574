/*
 * Exposes report rows as a bindable list: the ArrayList holds the rows and the ITypedList members
 * describe their columns. Each view property becomes a read-only string column whose value is the
 * row's field at that column's position. The columns are built once and then reused. Only the top
 * level has columns; nested list accessors get an empty set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.Persistent.Base.ReportsV2;

namespace PelriNo.Components {
    public class ViewPropertyDescriptorProvider: ArrayList, ITypedList {
        ViewPropertiesCollection properties;
        PropertyDescriptorCollection displayProps;
        string listName;
        
        public ViewPropertyDescriptorProvider(string listName, ViewPropertiesCollection properties) {
            this.listName = listName;
            this.properties = properties;
        }
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
            // A null or empty accessor array means the binding is asking for the row columns. Any
            // deeper path returns no properties, so no child lists are exposed.
            if((listAccessors == null) || listAccessors.Length == 0) {
                return DisplayProps;
            }
            return new PropertyDescriptorCollection(null);
        }
        public string GetListName(PropertyDescriptor[] listAccessors) {
            return listName;
        }

        internal PropertyDescriptorCollection DisplayProps {
            get {
                // Built on first use and cached, because Properties creates a new collection on
                // every read.
                if (displayProps == null) {
                    displayProps = Properties;
                }
                return displayProps;
            }
        }

        PropertyDescriptorCollection Properties {
            get {
                PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
                foreach(ViewProperty viewProperty in properties) {
                    try {
                        // The index is the number of columns already added. With properties A, B
                        // and C, where B fails in design mode, C gets index 1.
                        result.Add(new ReportsDataSourcePropertyDescriptor(viewProperty.DisplayName, result.Count));
                    }
                    catch {
                        // Outside design mode a failing property is rethrown with its original
                        // stack; in design mode it is skipped.
                        if (!DataSourceBase.IsDesignMode) {
                            throw;
                        }
                    }
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Read-only column named by a display name. It returns the row's field at the column's
    /// position, typed as string, for rows of type object[].
    /// </summary>
    sealed class ReportsDataSourcePropertyDescriptor : PropertyDescriptor {
        int index;
        public ReportsDataSourcePropertyDescriptor(string name, int index)
            : base(name, new Attribute[] { }) {
            this.index = index;
        }
        public override bool IsReadOnly {
            get { return true; }
        }
        public override object GetValue(object component) {
            // Throws InvalidCastException when the row is not an object[], and
            // IndexOutOfRangeException when the row has too few fields.
            return ((object[])component)[index];
        }
        public override bool CanResetValue(object component) {
            return false;
        }
        public override void ResetValue(object component) {
        }

        public override void SetValue(object component, object value) {
            throw new NotSupportedException();
        }
        public override bool ShouldSerializeValue(object component) {
            return false;
        }

        public override Type PropertyType {
            get { return typeof(string); }
        }

        public override Type ComponentType {
            get { return typeof(object[]); }
        }
    }

}
