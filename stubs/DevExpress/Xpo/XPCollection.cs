// Stand-in for the vendor's object layer (DevExpress.Xpo): collections of persistent objects, by
// criteria or as one side of an association, with sorting, top and filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public class SortProperty
    {
        public SortProperty() { }
        public SortProperty(string propertyName, SortingDirection direction) : this(CriteriaOperator.Parse(propertyName), direction) { PropertyName = propertyName; }
        public SortProperty(CriteriaOperator property, SortingDirection direction) { Property = property; Direction = direction; PropertyName = property?.ToString(); }
        public string PropertyName { get; set; }
        public CriteriaOperator Property { get; set; }
        public SortingDirection Direction { get; set; }
    }

    public class SortingCollection : List<SortProperty>
    {
        public SortingCollection() { }
        public SortingCollection(params SortProperty[] sortProperties) { if (sortProperties != null) AddRange(sortProperties.Where(s => s != null)); }
    }

    public enum XPCollectionChangedType { BeforeAdd, AfterAdd, BeforeRemove, AfterRemove }

    public class XPCollectionChangedEventArgs : EventArgs
    {
        public XPCollectionChangedEventArgs(XPCollectionChangedType type, object changedObject) { CollectionChangedType = type; ChangedObject = changedObject; }
        public XPCollectionChangedType CollectionChangedType { get; }
        public object ChangedObject { get; }
    }

    public delegate void XPCollectionChangedEventHandler(object sender, XPCollectionChangedEventArgs e);

    /// <summary>The objects of a class: by criteria (loaded on first use) or those an owner's association holds.</summary>
    public abstract class XPBaseCollection : IList, IBindingList, ITypedList
    {
        List<object> items;
        CriteriaOperator criteria;
        SortingCollection sorting;
        readonly PersistentCriteriaEvaluationBehavior behavior;

        protected XPBaseCollection(Session session, XPClassInfo classInfo, CriteriaOperator criteria, SortProperty[] sorting, PersistentCriteriaEvaluationBehavior behavior)
        {
            Session = session ?? Session.DefaultSession;
            ObjectClassInfo = classInfo;
            this.criteria = criteria;
            this.sorting = new SortingCollection(sorting);
            this.behavior = behavior;
        }

        internal XPBaseCollection(Session session, XPClassInfo classInfo, PersistentBase owner, XPMemberInfo member)
            : this(session, classInfo, null, null, PersistentCriteriaEvaluationBehavior.InTransaction)
        {
            Owner = owner; OwnerMember = member;
        }

        public Session Session { get; }
        public XPClassInfo ObjectClassInfo { get; }
        public XPClassInfo GetObjectClassInfo() => ObjectClassInfo;
        internal PersistentBase Owner { get; }
        internal XPMemberInfo OwnerMember { get; }
        public bool DeleteObjectOnRemove { get; set; }
        public bool LoadingEnabled { get; set; } = true;
        public bool IsLoaded => items != null;

        public CriteriaOperator Criteria
        {
            get => criteria;
            set { criteria = value; items = null; }
        }

        /// <summary>Shows only the loaded objects that fit it.</summary>
        public CriteriaOperator Filter { get; set; }

        public SortingCollection Sorting
        {
            get => sorting;
            set { sorting = value ?? new SortingCollection(); if (items != null) items = Session.Sort(items, sorting, ObjectClassInfo); }
        }

        public int TopReturnedObjects { get; set; }

        public event XPCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(XPCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
            // Every add and remove reaches ListChanged only as a Reset with index -1 in this stub,
            // where DevExpress XPO reports ItemAdded or ItemDeleted with the item's index.
            if (args.CollectionChangedType == XPCollectionChangedType.AfterAdd || args.CollectionChangedType == XPCollectionChangedType.AfterRemove)
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public event ListChangedEventHandler ListChanged;
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors) => TypeDescriptor.GetProperties(ObjectClassInfo.ClassType);
        string ITypedList.GetListName(PropertyDescriptor[] listAccessors) => ObjectClassInfo.ClassType.Name;
        bool IBindingList.AllowNew => true;
        bool IBindingList.AllowEdit => true;
        bool IBindingList.AllowRemove => true;
        bool IBindingList.SupportsChangeNotification => true;
        bool IBindingList.SupportsSearching => false;
        bool IBindingList.SupportsSorting => false;
        bool IBindingList.IsSorted => Sorting.Count > 0;
        PropertyDescriptor IBindingList.SortProperty => null;
        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;
        object IBindingList.AddNew()
        {
            object created = ObjectClassInfo.CreateNewObject(Session);
            BaseAdd(created);
            return created;
        }
        void IBindingList.AddIndex(PropertyDescriptor property) { }
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) =>
            Sorting = new SortingCollection(new SortProperty(property.Name, direction == ListSortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending));
        int IBindingList.Find(PropertyDescriptor property, object key) => -1;
        void IBindingList.RemoveIndex(PropertyDescriptor property) { }
        void IBindingList.RemoveSort() => Sorting = new SortingCollection();

        List<object> Items
        {
            get
            {
                if (items == null) Load();
                return items;
            }
        }

        /// <summary>The loaded objects not marked deleted, narrowed by the filter.</summary>
        IEnumerable<object> Visible
        {
            get
            {
                IEnumerable<object> live = Items.Where(o => !(o is PersistentBase pb && pb.isDeleted));
                if (ReferenceEquals(Filter, null)) return live;
                var evaluator = new ExpressionEvaluator(ObjectClassInfo.GetEvaluatorContextDescriptor(), Filter, Session.CaseSensitive);
                return live.Where(evaluator.Fit);
            }
        }

        public void Load()
        {
            if (items != null) return;
            if (!LoadingEnabled && Owner == null) { items = new List<object>(); return; }
            items = new List<object>();
            if (OwnerMember != null)
            {
                if (OwnerMember.IsManyToMany)
                {
                    if (!Owner.isNew)
                        foreach (object key in Session.LinkedKeys(Owner, OwnerMember))
                        {
                            object o = Session.GetObjectByKey(ObjectClassInfo, key);
                            if (o != null && !items.Contains(o)) items.Add(o);
                        }
                }
                else
                {
                    XPMemberInfo back = OwnerMember.GetAssociatedMember()
                        ?? throw new InvalidOperationException("No reference on the other side of association " + OwnerMember.Owner.FullName + "." + OwnerMember.Name);
                    foreach (object o in Session.GetObjects(ObjectClassInfo, null, null, 0, false, false, true))
                        if (ReferenceEquals(back.GetValue(o), Owner)) items.Add(o);
                }
                if (!ReferenceEquals(criteria, null))
                {
                    var evaluator = new ExpressionEvaluator(ObjectClassInfo.GetEvaluatorContextDescriptor(), criteria, Session.CaseSensitive);
                    items = items.Where(evaluator.Fit).ToList();
                }
                items = Session.Sort(items, sorting, ObjectClassInfo);
            }
            else
                items = Session.GetObjects(ObjectClassInfo, criteria, sorting, TopReturnedObjects, false, false,
                    behavior == PersistentCriteriaEvaluationBehavior.InTransaction);
        }

        /// <summary>Drops the loaded objects; the next use loads them again.</summary>
        public void Reload() => items = null;

        internal void Invalidate() => items = null;

        public int Count => Visible.Count();

        public object this[int index]
        {
            get => Visible.ElementAt(index);
            set => throw new NotSupportedException();
        }

        public virtual int BaseAdd(object newObject)
        {
            if (newObject == null) return -1;
            int index = Items.IndexOf(newObject);
            if (index >= 0) return index;
            OnCollectionChanged(new XPCollectionChangedEventArgs(XPCollectionChangedType.BeforeAdd, newObject));
            items.Add(newObject);
            if (OwnerMember != null)
            {
                if (OwnerMember.IsManyToMany)
                {
                    XPMemberInfo back = OwnerMember.GetAssociatedMember();
                    if (newObject is PersistentBase other)
                    {
                        XPBaseCollection otherSide = Session.CollectionOf(other, back);
                        otherSide.Load();
                        otherSide.AddSilently(Owner);
                    }
                    Session.MarkChanged(Owner);
                    if (newObject is PersistentBase pb) Session.MarkChanged(pb);
                }
                else
                {
                    XPMemberInfo back = OwnerMember.GetAssociatedMember();
                    if (back != null && !ReferenceEquals(back.GetValue(newObject), Owner)) back.SetValue(newObject, Owner);
                }
            }
            OnCollectionChanged(new XPCollectionChangedEventArgs(XPCollectionChangedType.AfterAdd, newObject));
            return items.IndexOf(newObject);
        }

        public virtual bool BaseRemove(object theObject)
        {
            if (!Items.Contains(theObject)) return false;
            OnCollectionChanged(new XPCollectionChangedEventArgs(XPCollectionChangedType.BeforeRemove, theObject));
            items.Remove(theObject);
            if (OwnerMember != null)
            {
                XPMemberInfo back = OwnerMember.GetAssociatedMember();
                if (OwnerMember.IsManyToMany)
                {
                    if (theObject is PersistentBase other)
                    {
                        XPBaseCollection otherSide = Session.CollectionOf(other, back);
                        otherSide.Load();
                        otherSide.RemoveSilently(Owner);
                    }
                    Session.MarkChanged(Owner);
                    if (theObject is PersistentBase pb) Session.MarkChanged(pb);
                }
                else if (back != null && ReferenceEquals(back.GetValue(theObject), Owner) && !(theObject is PersistentBase d && d.isDeleted))
                    back.SetValue(theObject, null);
            }
            if (DeleteObjectOnRemove) Session.Delete(theObject);
            OnCollectionChanged(new XPCollectionChangedEventArgs(XPCollectionChangedType.AfterRemove, theObject));
            return true;
        }

        internal void AddSilently(object o)
        {
            if (items != null && !items.Contains(o))
            {
                items.Add(o);
                OnCollectionChanged(new XPCollectionChangedEventArgs(XPCollectionChangedType.AfterAdd, o));
            }
        }

        internal void RemoveSilently(object o)
        {
            if (items != null && items.Remove(o))
                OnCollectionChanged(new XPCollectionChangedEventArgs(XPCollectionChangedType.AfterRemove, o));
        }

        /// <summary>Removes every many-to-many link of a deleted owner.</summary>
        internal void ClearLinks()
        {
            foreach (object o in Items.ToList()) BaseRemove(o);
        }

        public int BaseIndexOf(object value) => Visible.ToList().IndexOf(value);

        int IList.Add(object value) => BaseAdd(value);
        bool IList.Contains(object value) => Visible.Contains(value);
        void IList.Clear() { foreach (object o in Items.ToList()) BaseRemove(o); }
        int IList.IndexOf(object value) => BaseIndexOf(value);
        void IList.Insert(int index, object value) => BaseAdd(value);
        void IList.Remove(object value) => BaseRemove(value);
        void IList.RemoveAt(int index) => BaseRemove(this[index]);
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        void ICollection.CopyTo(Array array, int index) => Visible.ToArray().CopyTo(array, index);
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;

        public IEnumerator GetEnumerator() => Visible.ToList().GetEnumerator();
    }

    /// <summary>A collection of objects of a class given at run time.</summary>
    public class XPCollection : XPBaseCollection
    {
        public XPCollection(Session session, Type objType) : this(session, objType, null) { }
        public XPCollection(Session session, Type objType, CriteriaOperator criteria, params SortProperty[] sortProperties)
            : base(session, (session ?? Session.DefaultSession).GetClassInfo(objType), criteria, sortProperties, PersistentCriteriaEvaluationBehavior.BeforeTransaction) { }
        public XPCollection(Session session, XPClassInfo classInfo, CriteriaOperator criteria, params SortProperty[] sortProperties)
            : base(session, classInfo, criteria, sortProperties, PersistentCriteriaEvaluationBehavior.BeforeTransaction) { }
        public XPCollection(PersistentCriteriaEvaluationBehavior behavior, Session session, Type objType, CriteriaOperator criteria)
            : base(session, session.GetClassInfo(objType), criteria, null, behavior) { }
        public XPCollection(Session session, object theOwner, XPMemberInfo refProperty)
            : base(session, refProperty.CollectionElementType, (PersistentBase)theOwner, refProperty) { }

        public int Add(object newObject) => BaseAdd(newObject);
        public bool Remove(object theObject) => BaseRemove(theObject);
        public bool Contains(object theObject) => ((IList)this).Contains(theObject);
        public int IndexOf(object theObject) => BaseIndexOf(theObject);
    }

    public class XPCollection<T> : XPBaseCollection, IList<T>, ICollection<T>, IEnumerable<T>
    {
        public XPCollection() : this(Session.DefaultSession) { }
        public XPCollection(Session session) : this(session, (CriteriaOperator)null) { }
        public XPCollection(Session session, CriteriaOperator criteria, params SortProperty[] sortProperties)
            : base(session, (session ?? Session.DefaultSession).GetClassInfo(typeof(T)), criteria, sortProperties, PersistentCriteriaEvaluationBehavior.BeforeTransaction) { }
        public XPCollection(PersistentCriteriaEvaluationBehavior behavior, Session session, CriteriaOperator criteria)
            : base(session, session.GetClassInfo(typeof(T)), criteria, null, behavior) { }
        public XPCollection(PersistentCriteriaEvaluationBehavior behavior, Session session, CriteriaOperator criteria, params SortProperty[] sortProperties)
            : base(session, session.GetClassInfo(typeof(T)), criteria, sortProperties, behavior) { }
        public XPCollection(Session session, IEnumerable originalCollection) : this(session, (CriteriaOperator)null)
        {
            LoadingEnabled = false;
            foreach (object o in originalCollection) BaseAdd(o);
        }
        public XPCollection(Session session, object theOwner, XPMemberInfo refProperty)
            : base(session, session.GetClassInfo(typeof(T)), (PersistentBase)theOwner, refProperty) { }

        public new T this[int index]
        {
            get => (T)base[index];
            set => throw new NotSupportedException();
        }

        public void Add(T newObject) => BaseAdd(newObject);
        public void AddRange(IEnumerable<T> newObjects) { foreach (T o in newObjects.ToList()) BaseAdd(o); }
        public bool Remove(T theObject) => BaseRemove(theObject);
        public bool Contains(T theObject) => ((IList)this).Contains(theObject);
        public int IndexOf(T theObject) => BaseIndexOf(theObject);
        public void Insert(int index, T item) => BaseAdd(item);
        public void RemoveAt(int index) => BaseRemove(this[index]);
        public void Clear() => ((IList)this).Clear();
        public void CopyTo(T[] array, int arrayIndex) { foreach (T o in this) array[arrayIndex++] = o; }
        bool ICollection<T>.IsReadOnly => false;
        public new IEnumerator<T> GetEnumerator()
        {
            IEnumerator e = base.GetEnumerator();
            while (e.MoveNext()) yield return (T)e.Current;
        }
        IEnumerator IEnumerable.GetEnumerator() => base.GetEnumerator();
    }
}
