// Stand-in for the vendor's object layer (DevExpress.Xpo): a bindable view of the rows of a query
// result, with a column per property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public class DataViewProperty
    {
        public DataViewProperty(string name, Type valueType) { Name = name; ValueType = valueType; }
        public string Name { get; }
        public Type ValueType { get; }
    }

    /// <summary>One row of the view; values by column name or index.</summary>
    public class DataViewRecord
    {
        readonly XPDataView view;
        readonly object[] values;
        internal DataViewRecord(XPDataView view, object[] values) { this.view = view; this.values = values; }
        public object this[int index] => index < values.Length ? values[index] : null;
        public object this[string name]
        {
            get
            {
                int index = view.Properties.FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                return index < 0 ? null : this[index];
            }
        }
    }

    public class XPDataView : IBindingList, IDisposable
    {
        readonly List<DataViewRecord> records = new List<DataViewRecord>();

        public XPDataView() { }
        public XPDataView(XPDictionary dictionary, XPClassInfo classInfo, SelectedData data)
        {
            PopulateProperties(classInfo);
            LoadData(data);
        }

        public List<DataViewProperty> Properties { get; } = new List<DataViewProperty>();

        public void AddProperty(string name, Type valueType) => Properties.Add(new DataViewProperty(name, valueType));

        /// <summary>One column per persistent member of the class, in declaration order.</summary>
        public void PopulateProperties(XPClassInfo classInfo)
        {
            Properties.Clear();
            foreach (XPMemberInfo m in classInfo.PersistentProperties) AddProperty(m.Name, m.MemberType);
        }

        public void LoadData(SelectedData data)
        {
            records.Clear();
            if (data?.ResultSet != null && data.ResultSet.Length > 0)
                foreach (SelectStatementResultRow row in data.ResultSet[data.ResultSet.Length - 1].Rows)
                    records.Add(new DataViewRecord(this, row.Values));
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public int Count => records.Count;
        public DataViewRecord this[int index] => records[index];
        public void Dispose() => records.Clear();

        public event ListChangedEventHandler ListChanged;
        object IList.this[int index] { get => records[index]; set => throw new NotSupportedException(); }
        bool IBindingList.AllowNew => false;
        bool IBindingList.AllowEdit => false;
        bool IBindingList.AllowRemove => false;
        bool IBindingList.SupportsChangeNotification => true;
        bool IBindingList.SupportsSearching => false;
        bool IBindingList.SupportsSorting => false;
        bool IBindingList.IsSorted => false;
        PropertyDescriptor IBindingList.SortProperty => null;
        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;
        object IBindingList.AddNew() => throw new NotSupportedException();
        void IBindingList.AddIndex(PropertyDescriptor property) { }
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) { }
        int IBindingList.Find(PropertyDescriptor property, object key) => -1;
        void IBindingList.RemoveIndex(PropertyDescriptor property) { }
        void IBindingList.RemoveSort() { }
        int IList.Add(object value) => throw new NotSupportedException();
        bool IList.Contains(object value) => records.Contains(value as DataViewRecord);
        void IList.Clear() => records.Clear();
        int IList.IndexOf(object value) => records.IndexOf(value as DataViewRecord);
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        void IList.Remove(object value) => records.Remove(value as DataViewRecord);
        void IList.RemoveAt(int index) => records.RemoveAt(index);
        bool IList.IsReadOnly => true;
        bool IList.IsFixedSize => false;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)records).CopyTo(array, index);
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
        public IEnumerator GetEnumerator() => records.GetEnumerator();
    }
}

namespace DevExpress.Xpo.DB
{
    /// <summary>Named by a using static directive; the in-memory store has no long-running statements to watch.</summary>
    public static class DataStoreLongrunnersWatch { }
}
