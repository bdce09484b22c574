// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Xpo): the object space over
// a unit of work of the object layer, and the provider that creates it over one data layer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.ExpressApp.Xpo
{
    public class XPObjectSpace : IObjectSpace
    {
        static readonly List<WeakReference<XPObjectSpace>> all = new List<WeakReference<XPObjectSpace>>();
        readonly List<object> modifiedNonPersistent = new List<object>();
        bool isModified;

        public XPObjectSpace(UnitOfWork session)
        {
            Session = session;
            Session.ObjectChanged += Session_ObjectChanged;
            lock (all) { all.RemoveAll(w => !w.TryGetTarget(out _)); all.Add(new WeakReference<XPObjectSpace>(this)); }
        }

        public UnitOfWork Session { get; }
        public object Owner { get; set; }
        public bool IsDisposed { get; private set; }
        public bool NonPersistentChangesEnabled { get; set; }

        /// <summary>The store's connection when the data layer has one (direct SQL goes through the session).</summary>
        public IDbConnection Connection => Session.DataLayer?.Connection;

        public bool IsModified => isModified || Session.GetObjectsToSave().Cast<object>().Any() || Session.GetObjectsToDelete().Cast<object>().Any();

        public IList ModifiedObjects => Session.GetObjectsToSave().Cast<object>().Concat(Session.GetObjectsToDelete().Cast<object>()).Concat(modifiedNonPersistent).Distinct().ToList();

        public event EventHandler<ObjectChangedEventArgs> ObjectChanged;
        public event EventHandler<CancelEventArgs> Committing;
        public event EventHandler Committed;
        public event EventHandler<ObjectManipulatingEventArgs> ObjectSaving;
        public event EventHandler<ObjectManipulatingEventArgs> ObjectSaved;
        public event EventHandler<CancelEventArgs> Refreshing;
        public event EventHandler Reloaded;
        public event EventHandler<HandledEventArgs> CustomCommitChanges;
        public event EventHandler<HandledEventArgs> CustomRollBack;
        public event EventHandler<HandledEventArgs> CustomRefresh;
        public event EventHandler Disposed;

        /// <summary>The object space whose session holds the object.</summary>
        public static IObjectSpace FindObjectSpaceByObject(object obj)
        {
            Session session = (obj as IXPSimpleObject)?.Session;
            if (session == null) return null;
            lock (all)
                foreach (var reference in all)
                    if (reference.TryGetTarget(out XPObjectSpace space) && !space.IsDisposed && space.Session == session) return space;
            return null;
        }

        void Session_ObjectChanged(object sender, ObjectChangeEventArgs e)
        {
            if (e.Reason != ObjectChangeReason.PropertyChanged || Session.IsObjectsSaving) return;
            isModified = true;
            // a changed object of a non-persistent class is modified here, though the session does not save it
            if (e.Object != null && !Session.GetClassInfo(e.Object).IsPersistent && !modifiedNonPersistent.Contains(e.Object)) modifiedNonPersistent.Add(e.Object);
            ObjectChanged?.Invoke(this, new ObjectChangedEventArgs(e.Object, e.PropertyName, e.OldValue, e.NewValue));
        }

        public object CreateObject(Type type)
        {
            object obj = type.GetConstructor(new[] { typeof(Session) }) != null
                ? Activator.CreateInstance(type, Session)
                : Activator.CreateInstance(type);
            isModified = true;
            return obj;
        }

        public T CreateObject<T>() => (T)CreateObject(typeof(T));

        /// <summary>The same object as this object space's instance (by key), or the object itself when it is not persistent.</summary>
        public object GetObject(object obj)
        {
            if (!(obj is IXPSimpleObject provider) || provider.Session == Session) return obj;
            if (Session is NestedUnitOfWork nested && provider.Session == nested.Parent) return nested.GetNestedObject(obj);
            if (provider.Session.IsNewObject(obj) || !XafTypesInfo.Instance.FindTypeInfo(obj.GetType()).IsPersistent) return obj;
            return Session.GetObjectByKey(obj.GetType(), provider.Session.GetKeyValue(obj));
        }

        public T GetObject<T>(T obj) => (T)GetObject((object)obj);

        public object GetObjectByKey(Type type, object key) => key == null ? null : Session.GetObjectByKey(type, key);

        public T GetObjectByKey<T>(object key) => (T)GetObjectByKey(typeof(T), key);

        public object GetKeyValue(object obj) => obj == null ? null : Session.GetKeyValue(obj);

        /// <summary>A key from its text, converted to the type of the class's key member.</summary>
        public object GetObjectKey(Type type, string keyText)
        {
            Type keyType = Session.GetClassInfo(type).KeyProperty.MemberType;
            if (keyType == typeof(Guid)) return new Guid(keyText);
            return Convert.ChangeType(keyText, keyType);
        }

        public object FindObject(Type type, CriteriaOperator criteria) => FindObject(type, criteria, false);

        /// <summary>Finds an object by criteria; inTransaction also looks at the unsaved objects of this object space.</summary>
        public object FindObject(Type type, CriteriaOperator criteria, bool inTransaction) =>
            Session.FindObject(inTransaction ? PersistentCriteriaEvaluationBehavior.InTransaction : PersistentCriteriaEvaluationBehavior.BeforeTransaction, type, criteria);

        public T FindObject<T>(CriteriaOperator criteria) => (T)FindObject(typeof(T), criteria);

        public T FindObject<T>(CriteriaOperator criteria, bool inTransaction) => (T)FindObject(typeof(T), criteria, inTransaction);

        public IList GetObjects(Type type) => GetObjects(type, null);

        public IList GetObjects(Type type, CriteriaOperator criteria) => GetObjects(type, criteria, false);

        /// <summary>The objects that fit; inTransaction also takes this object space's unsaved changes into account.</summary>
        public IList GetObjects(Type type, CriteriaOperator criteria, bool inTransaction) =>
            new XPCollection(inTransaction ? PersistentCriteriaEvaluationBehavior.InTransaction : PersistentCriteriaEvaluationBehavior.BeforeTransaction, Session, type, criteria).Cast<object>().ToList();

        public IList<T> GetObjects<T>() => GetObjects<T>(null);

        public IList<T> GetObjects<T>(CriteriaOperator criteria) => GetObjects<T>(criteria, false);

        /// <summary>The objects that fit, as the object layer's collection (callers cast to it).</summary>
        public IList<T> GetObjects<T>(CriteriaOperator criteria, bool inTransaction) =>
            new XPCollection<T>(inTransaction ? PersistentCriteriaEvaluationBehavior.InTransaction : PersistentCriteriaEvaluationBehavior.BeforeTransaction, Session, criteria);

        /// <summary>Tells the object space's listeners that a member of an object changed (a value set without the object's own notice).</summary>
        public void RaiseObjectPropertyChanged(object obj, string propertyName)
        {
            object value = XafTypesInfo.Instance.FindTypeInfo(obj.GetType()).FindMember(propertyName)?.GetValue(obj);
            isModified = true;
            ObjectChanged?.Invoke(this, new ObjectChangedEventArgs(obj, propertyName, null, value));
        }

        public void Delete(object obj)
        {
            IList objects = obj as IList ?? new[] { obj };
            foreach (object o in objects.Cast<object>().ToList()) Session.Delete(o);
            isModified = true;
        }

        public void SetModified(object obj)
        {
            isModified = true;
            if (obj != null && !(obj is IXPSimpleObject) && !modifiedNonPersistent.Contains(obj)) modifiedNonPersistent.Add(obj);
            if (obj is IXPSimpleObject && !Session.IsObjectToSave(obj)) Session.Save(obj);
        }

        /// <summary>An editor changed a member that told no one (its setter assigns a field): the object is told, its OnChanged runs.</summary>
        public void SetModified(object obj, DC.IMemberInfo memberInfo)
        {
            if (obj is PersistentBase persistent && memberInfo != null) persistent.FireChanged(memberInfo.Name, memberInfo.GetValue(obj));
        }

        public void RemoveFromModifiedObjects(object obj)
        {
            modifiedNonPersistent.Remove(obj);
        }

        public bool IsNewObject(object obj) => obj is IXPSimpleObject && Session.IsNewObject(obj);
        public bool IsObjectToSave(object obj) => obj is IXPSimpleObject && Session.IsObjectToSave(obj);
        public bool IsObjectToDelete(object obj) => obj is IXPSimpleObject && Session.IsObjectToDelete(obj);
        public bool IsDeletedObject(object obj) => obj is IXPSimpleObject && Session.IsObjectMarkedDeleted(obj);
        public bool IsDisposedObject(object obj) => (obj as IXPInvalidateableObject)?.IsInvalidated == true;
        public IEnumerable GetObjectsToSave(bool includeParent) => Session.GetObjectsToSave().Cast<object>().ToList();
        public IEnumerable GetObjectsToDelete(bool includeParent) => Session.GetObjectsToDelete().Cast<object>().ToList();

        public object ReloadObject(object obj)
        {
            Session.Reload(obj);
            return obj;
        }

        /// <summary>Committing first (where validation stops a bad commit), then each object's saving, the unit of work's commit, Committed.</summary>
        public void CommitChanges()
        {
            var committing = new CancelEventArgs();
            Committing?.Invoke(this, committing);
            if (committing.Cancel) return;
            var custom = new HandledEventArgs();
            CustomCommitChanges?.Invoke(this, custom);
            if (!custom.Handled)
            {
                List<object> saving = Session.GetObjectsToSave().Cast<object>().ToList();
                // Raised for each object as the session saves it, also for the objects that others' OnSaving adds.
                Action<object> raise = obj => ObjectSaving?.Invoke(this, new ObjectManipulatingEventArgs(obj));
                Session.SavingObject += raise;
                try { Session.CommitChanges(); }
                finally { Session.SavingObject -= raise; }
                foreach (object obj in saving) ObjectSaved?.Invoke(this, new ObjectManipulatingEventArgs(obj));
            }
            isModified = false;
            modifiedNonPersistent.Clear();
            Committed?.Invoke(this, EventArgs.Empty);
        }

        public void Rollback()
        {
            var custom = new HandledEventArgs();
            CustomRollBack?.Invoke(this, custom);
            if (!custom.Handled) Session.DropChanges();
            isModified = false;
            modifiedNonPersistent.Clear();
            Reloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Drops the changes and reloads the objects from the store.</summary>
        public void Refresh()
        {
            var refreshing = new CancelEventArgs();
            Refreshing?.Invoke(this, refreshing);
            if (refreshing.Cancel) return;
            var custom = new HandledEventArgs();
            CustomRefresh?.Invoke(this, custom);
            if (!custom.Handled)
            {
                Session.DropChanges();
                foreach (object obj in Session.LoadedObjects) Session.Reload(obj);
            }
            isModified = false;
            modifiedNonPersistent.Clear();
            Reloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A nested object space: a unit of work inside this one's, whose commit writes into this object space's objects.</summary>
        public IObjectSpace CreateNestedObjectSpace() => new XPNestedObjectSpace(new NestedUnitOfWork(Session));

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Session.ObjectChanged -= Session_ObjectChanged;
            Session.Dispose();
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class XPNestedObjectSpace : XPObjectSpace, INestedObjectSpace
    {
        public XPNestedObjectSpace(UnitOfWork session) : base(session) { }
    }

    /// <summary>Creates object spaces over one data layer; an in-memory store unless a data layer is given.</summary>
    public class XPObjectSpaceProvider : IObjectSpaceProvider
    {
        public XPObjectSpaceProvider(IDataLayer dataLayer) { DataLayer = dataLayer; }

        public XPObjectSpaceProvider(IDataStore dataStore) : this(new SimpleDataLayer(dataStore)) { }

        public IDataLayer DataLayer { get; }

        public static XPObjectSpaceProvider CreateInMemory(string connectionString) =>
            new XPObjectSpaceProvider(new InMemoryDataStore(AutoCreateOption.DatabaseAndSchema));

        public IObjectSpace CreateObjectSpace() => new XPObjectSpace(new UnitOfWork(DataLayer));

        public IObjectSpace CreateUpdatingObjectSpace(bool allowUpdateSchema) => CreateObjectSpace();

        /// <summary>Creates the store's tables of each persistent class: the table of each class of its chain that
        /// stores its own members (named by Persistent, else the class; none for a non-persistent class or one mapped to its parent's table).</summary>
        public void UpdateSchema(IEnumerable<Type> types)
        {
            if (!(DataLayer.ConnectionProvider is InMemoryDataStore store)) return;
            foreach (Type type in types.Where(t => XafTypesInfo.Instance.FindTypeInfo(t).IsPersistent))
            {
                for (XPClassInfo classInfo = DataLayer.Dictionary.GetClassInfo(type); classInfo != null; classInfo = classInfo.BaseClass)
                {
                    Type classType = classInfo.ClassType;
                    if (classType.GetCustomAttributes(typeof(NonPersistentAttribute), false).Length > 0) continue;
                    if (((MapInheritanceAttribute)Attribute.GetCustomAttribute(classType, typeof(MapInheritanceAttribute), false))?.MapType == MapInheritanceType.ParentTable) continue;
                    store.GetTable(((PersistentAttribute)Attribute.GetCustomAttribute(classType, typeof(PersistentAttribute), false))?.MapTo ?? classType.Name, true);
                }
                XPClassInfo info = DataLayer.Dictionary.GetClassInfo(type);
                XPMemberInfo key = info.KeyProperty;
                if (info.Table == null || key == null) continue;
                StoreTable table = store.GetTable(info.Table, true);
                table.KeyColumn = key.MappingField;
                foreach (XPMemberInfo member in info.Members.Where(m => m.IsPersistent && !m.IsCollection && m.MappingField != null && !table.Columns.Contains(m.MappingField, StringComparer.OrdinalIgnoreCase))) table.Columns.Add(member.MappingField);
                Type keyType = Nullable.GetUnderlyingType(key.MemberType) ?? key.MemberType;
                if (key.IsAutoGenerate && (keyType == typeof(int) || keyType == typeof(long) || keyType == typeof(short))) table.IdentityType = keyType;
            }
        }
    }
}
