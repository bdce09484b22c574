// Stand-in for the vendor's application framework (DevExpress.ExpressApp): the objects a list view
// shows: all objects of a type that fit the keyed criteria, the members of an object's collection,
// or objects given to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;

namespace DevExpress.ExpressApp
{
    public abstract class CollectionSourceBase
    {
        IList list;

        protected CollectionSourceBase(IObjectSpace objectSpace, Type objectType)
        {
            ObjectSpace = objectSpace;
            ObjectTypeInfo = XafTypesInfo.Instance.FindTypeInfo(objectType);
            Criteria.Changed += (s, e) => Reload();
        }

        public IObjectSpace ObjectSpace { get; }
        public ITypeInfo ObjectTypeInfo { get; }
        public CriteriaDictionary Criteria { get; } = new CriteriaDictionary();

        public IList List => list ?? (list = CreateList());

        public event EventHandler CollectionChanged;

        protected abstract IList CreateList();

        public void SetCriteria(string key, string criteria) => Criteria[key] = CriteriaOperator.Parse(criteria);

        public virtual void Add(object obj)
        {
            if (!List.Contains(obj)) List.Add(obj);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Remove(object obj)
        {
            List.Remove(obj);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Reload()
        {
            list = null;
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>All keyed criteria joined with And.</summary>
        protected CriteriaOperator GetTotalCriteria() => CriteriaOperator.And(Criteria.Values);
    }

    public class CriteriaDictionary : Dictionary<string, CriteriaOperator>
    {
        public event EventHandler Changed;

        public new CriteriaOperator this[string key]
        {
            get => TryGetValue(key, out CriteriaOperator value) ? value : null;
            set { base[key] = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public new bool Remove(string key)
        {
            bool removed = base.Remove(key);
            if (removed) Changed?.Invoke(this, EventArgs.Empty);
            return removed;
        }
    }

    /// <summary>The objects of a type in an object space that fit the criteria.</summary>
    public class CollectionSource : CollectionSourceBase
    {
        public CollectionSource(IObjectSpace objectSpace, Type objectType) : base(objectSpace, objectType) { }

        protected override IList CreateList() => new ArrayList(ObjectSpace.GetObjects(ObjectTypeInfo.Type, GetTotalCriteria()));
    }

    /// <summary>The members of one object's collection property (a nested list view's objects).</summary>
    public class PropertyCollectionSource : CollectionSourceBase
    {
        public PropertyCollectionSource(IObjectSpace objectSpace, Type masterObjectType, object masterObject, IMemberInfo memberInfo)
            : base(objectSpace, memberInfo.ListElementType)
        {
            MasterObject = masterObject;
            MemberInfo = memberInfo;
        }

        public object MasterObject { get; }
        public IMemberInfo MemberInfo { get; }

        protected override IList CreateList() => MemberInfo.GetValue(MasterObject) as IList ?? new ArrayList();

        public override void Add(object obj)
        {
            if (!List.Contains(obj)) List.Add(obj);
        }
    }

    /// <summary>Objects given to it (not read from a store), as a list view's objects.</summary>
    public class NonPersistentCollectionSource : CollectionSourceBase
    {
        IEnumerable source = new object[0];

        public NonPersistentCollectionSource(IObjectSpace objectSpace, Type objectType) : base(objectSpace, objectType) { }

        public void SetSource(IEnumerable objects)
        {
            source = objects ?? new object[0];
            Reload();
        }

        protected override IList CreateList() => new ArrayList(source.Cast<object>().ToList());
    }
}
