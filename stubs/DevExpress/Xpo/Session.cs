// Stand-in for the vendor's object layer (DevExpress.Xpo): Session and UnitOfWork over the in-memory
// store: identity map, change tracking, commit and rollback, queries, keys and associations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.DB.Helpers;

namespace DevExpress.Xpo
{
    public enum PersistentCriteriaEvaluationBehavior { BeforeTransaction, InTransaction }

    public class SessionManipulationEventArgs : EventArgs
    {
        public SessionManipulationEventArgs(Session session) { Session = session; }
        public Session Session { get; }
    }

    public delegate void SessionManipulationEventHandler(object sender, SessionManipulationEventArgs e);

    public class SessionOperationFailEventArgs : EventArgs
    {
        public SessionOperationFailEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void SessionOperationFailEventHandler(object sender, SessionOperationFailEventArgs e);

    /// <summary>The record of a class in the store's XPObjectType table.</summary>
    public class XPObjectType
    {
        internal XPObjectType(int oid, string typeName, string assemblyName) { Oid = oid; TypeName = typeName; AssemblyName = assemblyName; }
        public int Oid { get; }
        public string TypeName { get; }
        public string AssemblyName { get; }
    }

    public class Session : Component
    {
        static Session defaultSession;
        readonly Dictionary<string, Dictionary<object, PersistentBase>> identityMap = new Dictionary<string, Dictionary<object, PersistentBase>>(StringComparer.OrdinalIgnoreCase);
        readonly List<PersistentBase> toSave = new List<PersistentBase>();
        readonly HashSet<PersistentBase> toSaveSet = new HashSet<PersistentBase>();
        readonly List<PersistentBase> toDelete = new List<PersistentBase>();
        readonly HashSet<PersistentBase> newObjects = new HashSet<PersistentBase>();
        Type loadingType;
        bool explicitTransaction;

        /// <summary>Criteria compare an object with a plain value by its key, as the store compares a reference column.</summary>
        static Session()
        {
            DevExpress.Data.Filtering.Helpers.ValueRules.KeyOf = o => o is PersistentBase p && p.Session != null ? p.Session.GetKeyValue(p) : null;
        }

        public Session() : this(XpoDefault.DataLayer) { }
        /// <summary>
        /// The disposeOnDisconnect argument is ignored in this stub: nothing is kept or disposed
        /// later, whereas XPO disposes these objects once the session is disconnected.
        /// </summary>
        public Session(IDataLayer layer, params IDisposable[] disposeOnDisconnect)
        {
            DataLayer = layer ?? XpoDefault.DataLayer;
        }

        public static Session DefaultSession
        {
            get => defaultSession != null && defaultSession.DataLayer == XpoDefault.DataLayer ? defaultSession : (defaultSession = new Session());
            set => defaultSession = value;
        }

        public IDataLayer DataLayer { get; }
        public XPDictionary Dictionary => DataLayer.Dictionary;
        public System.Data.IDbConnection Connection => DataLayer.Connection;
        public string ConnectionString => (DataLayer.ConnectionProvider as InMemoryDataStore)?.ConnectionString;
        public IDataStore ConnectionProvider => DataLayer.ConnectionProvider;
        public bool CaseSensitive { get; set; }
        public bool IsObjectsSaving { get; private set; }
        public bool IsObjectsLoading => loadingType != null;
        public virtual bool InTransaction => explicitTransaction;

        /// <summary>
        /// This stub only works on the in-memory data store and throws NotSupportedException for
        /// any other data layer or provider, unlike XPO, whose sessions run against database
        /// providers through the same IDataLayer.
        /// </summary>
        internal InMemoryDataStore Store => (DataLayer as BaseDataLayer)?.Store
            ?? (DataLayer as Helpers.DataLayerWrapperS18452 != null ? (InMemoryDataStore)DataLayer.ConnectionProvider : null)
            ?? DataLayer.ConnectionProvider as InMemoryDataStore
            ?? throw new NotSupportedException("Only the in-memory data store is available here.");

        /// <summary>Changes are tracked (and written on commit) in a unit of work or an explicit transaction.</summary>
        internal virtual bool TracksChanges => explicitTransaction;

        public event SessionManipulationEventHandler BeforeCommitTransaction;
        public event SessionManipulationEventHandler AfterCommitTransaction;
        public event SessionOperationFailEventHandler FailedCommitTransaction;
        public event ObjectChangeEventHandler ObjectChanged;
        /// <summary>Raised for each object that a commit saves, before its OnSaving.</summary>
        internal event Action<object> SavingObject;

        internal void RaiseObjectChanged(object obj, ObjectChangeEventArgs args) => ObjectChanged?.Invoke(obj, args);

        #region metadata and keys

        public XPClassInfo GetClassInfo(Type classType) => Dictionary.GetClassInfo(classType);
        public XPClassInfo GetClassInfo(object theObject) => theObject is Type t ? GetClassInfo(t) : Dictionary.GetClassInfo(theObject.GetType());
        public XPClassInfo GetClassInfo<T>() => GetClassInfo(typeof(T));

        public object GetKeyValue(object theObject)
        {
            if (theObject == null) return null;
            if (theObject is PersistentBase pb && pb.awaitingAfterConstruction) pb.EnsureConstructed();
            return GetClassInfo(theObject).KeyProperty?.GetValue(theObject);
        }

        public void SetKeyValue(object theObject, object key) => GetClassInfo(theObject).KeyProperty.SetValue(theObject, key);

        /// <summary>The XPObjectType record of a class, added to the store's XPObjectType table when first asked.</summary>
        public XPObjectType GetObjectType(XPClassInfo classInfo)
        {
            InMemoryDataStore store = Store;
            lock (store.SyncRoot)
            {
                StoreTable table = store.GetTable("XPObjectType", true);
                table.KeyColumn = "OID";
                StoreRow row = table.Rows.FirstOrDefault(r => string.Equals(r["TypeName"] as string, classInfo.FullName, StringComparison.Ordinal));
                if (row == null)
                {
                    long oid = table.NextNumber();
                    table.UseNumber(oid);
                    row = new StoreRow { Version = store.NextVersion() };
                    row["OID"] = (int)oid;
                    row["TypeName"] = classInfo.FullName;
                    row["AssemblyName"] = classInfo.AssemblyName;
                    table.Put(oid, row);
                }
                return new XPObjectType(Convert.ToInt32(row["OID"]), (string)row["TypeName"], (string)row["AssemblyName"]);
            }
        }

        public XPObjectType GetObjectType(object theObject) => GetObjectType(GetClassInfo(theObject));

        #endregion

        #region object state

        public bool IsNewObject(object theObject) => theObject is PersistentBase pb && pb.isNew;
        public bool IsObjectToSave(object theObject) => theObject is PersistentBase pb && toSaveSet.Contains(pb);
        /// <summary>
        /// The includeParent argument is ignored here and in the matching IsObjectToDelete,
        /// GetObjectsToSave and GetObjectsToDelete overloads. In XPO it makes a nested unit of work
        /// also report the objects its parent session holds to save or delete.
        /// </summary>
        public bool IsObjectToSave(object theObject, bool includeParent) => IsObjectToSave(theObject);
        public bool IsObjectToDelete(object theObject) => theObject is PersistentBase pb && toDelete.Contains(pb);
        public bool IsObjectToDelete(object theObject, bool includeParent) => IsObjectToDelete(theObject);
        public bool IsObjectMarkedDeleted(object theObject) => theObject is PersistentBase pb && pb.isDeleted;
        public bool IsObjectFetching(object theObject) => theObject is PersistentBase pb && pb.IsLoading;

        public ICollection GetObjectsToSave()
        {
            CompleteConstruction();
            return toSave.Where(o => !o.isDeleted).ToList();
        }
        public ICollection GetObjectsToSave(bool includeParent) => GetObjectsToSave();
        public ICollection GetObjectsToDelete() => toDelete.ToList();
        public ICollection GetObjectsToDelete(bool includeParent) => GetObjectsToDelete();

        internal bool TakeLoadingObject(PersistentBase obj)
        {
            if (loadingType == null || loadingType != obj.GetType()) return false;
            loadingType = null;
            obj.loadingCount = 1;
            return true;
        }

        readonly List<PersistentBase> awaitingConstruction = new List<PersistentBase>();

        internal void AwaitConstruction(PersistentBase obj) => awaitingConstruction.Add(obj);
        internal void ConstructionDone(PersistentBase obj) => awaitingConstruction.Remove(obj);

        /// <summary>New objects whose constructors have finished get their AfterConstruction before the session uses them.</summary>
        void CompleteConstruction()
        {
            foreach (PersistentBase o in awaitingConstruction.ToList()) o.EnsureConstructed();
        }

        internal void RegisterNew(PersistentBase obj)
        {
            obj.isNew = true;
            XPClassInfo info = GetClassInfo(obj);
            if (!info.IsPersistent) return;
            // an auto-generated Guid key is there from the start, so the new object can be referred to by it
            XPMemberInfo key = info.KeyProperty;
            if (key != null && key.IsAutoGenerate && (Nullable.GetUnderlyingType(key.MemberType) ?? key.MemberType) == typeof(Guid))
            {
                obj.loadingCount++;
                try { if (key.GetValue(obj) is Guid g && g == Guid.Empty) key.SetValue(obj, Guid.NewGuid()); }
                finally { obj.loadingCount--; }
            }
            newObjects.Add(obj);
            if (TracksChanges) AddToSave(obj);
        }

        /// <summary>Only objects of classes with a table are written.</summary>
        void AddToSave(PersistentBase obj)
        {
            if (GetClassInfo(obj).IsPersistent && toSaveSet.Add(obj)) toSave.Add(obj);
        }

        internal void MarkChanged(PersistentBase obj)
        {
            if (obj.IsLoading || obj.isDeleted) return;
            if (TracksChanges) AddToSave(obj);
        }

        internal bool IsMemberModified(PersistentBase obj, XPMemberInfo member)
        {
            if (obj.isNew) return true;
            obj.snapshot.TryGetValue(member.Name, out object stored);
            return !Equals(StorageValue(obj, member), stored);
        }

        #endregion

        #region transactions

        public void BeginTransaction() => explicitTransaction = true;

        public virtual void CommitTransaction()
        {
            FlushChanges();
            explicitTransaction = false;
        }

        public virtual void RollbackTransaction()
        {
            DropChanges();
            explicitTransaction = false;
        }

        /// <summary>Forgets the changes not written: new objects are dropped, changed and deleted ones read back from the store.</summary>
        public virtual void DropChanges()
        {
            var changed = toSave.Concat(toDelete).Where(o => !o.isNew).Distinct().ToList();
            foreach (PersistentBase o in newObjects.ToList()) { o.isInvalidated = true; o.isDeleted = true; }
            newObjects.Clear();
            toSave.Clear(); toSaveSet.Clear(); toDelete.Clear();
            foreach (PersistentBase o in changed)
            {
                o.isDeleted = false;
                Reload(o);
            }
            // collections read again, without the dropped new objects
            foreach (PersistentBase o in identityMap.Values.SelectMany(m => m.Values))
                foreach (XPBaseCollection c in o.collections.Values) c.Invalidate();
        }

        public void Save(object theObject)
        {
            if (!(theObject is PersistentBase pb) || pb.isDeleted) return;
            AddToSave(pb);
            if (!TracksChanges) { AddReachableNew(); FlushChanges(); }
        }

        public void Save(ICollection objects)
        {
            foreach (object o in objects.Cast<object>().ToList()) if (o is PersistentBase pb && !pb.isDeleted) AddToSave(pb);
            if (!TracksChanges) { AddReachableNew(); FlushChanges(); }
        }

        /// <summary>Outside a transaction, saving an object also saves the new objects it refers to or holds in its collections.</summary>
        void AddReachableNew()
        {
            var queue = new Queue<PersistentBase>(toSave);
            var seen = new HashSet<PersistentBase>(toSave);
            while (queue.Count > 0)
            {
                PersistentBase o = queue.Dequeue();
                var next = new List<object>();
                foreach (XPMemberInfo m in GetClassInfo(o).StorageMap.Keys.Where(m => m.ReferenceType != null)) next.Add(m.GetValue(o));
                foreach (XPBaseCollection c in o.collections.Values.Where(c => c.IsLoaded)) next.AddRange(c.Cast<object>());
                foreach (object n in next)
                    if (n is PersistentBase p && p.isNew && !p.isDeleted && newObjects.Contains(p) && seen.Add(p)) { AddToSave(p); queue.Enqueue(p); }
            }
        }

        public void Delete(object theObject)
        {
            if (!(theObject is PersistentBase pb))
            {
                if (theObject is ICollection many) Delete(many);
                return;
            }
            if (pb.isDeleted) return;
            pb.CallOnDeleting();
            pb.isDeleted = true;
            XPClassInfo info = GetClassInfo(pb);
            foreach (XPMemberInfo m in info.Members)
            {
                if (m.IsAssociationList)
                {
                    XPBaseCollection coll = CollectionOf(pb, m);
                    var items = coll.Cast<object>().ToList();
                    if (m.IsAggregated) foreach (object item in items) Delete(item);
                    else if (!m.IsManyToMany)
                    {
                        XPMemberInfo back = m.GetAssociatedMember();
                        if (back != null) foreach (object item in items) if (item is PersistentBase child && !child.isDeleted) back.SetValue(child, null);
                    }
                    else coll.ClearLinks();
                }
                else if (m.IsAggregated && m.ReferenceType != null && m.GetValue(pb) is PersistentBase owned) Delete(owned);
                else if (m.IsAssociation && m.ReferenceType != null && m.GetValue(pb) is PersistentBase parent)
                    RemoveFromLoadedCollection(parent, m, pb);
            }
            toSaveSet.Remove(pb); toSave.Remove(pb);
            if (pb.isNew) newObjects.Remove(pb);
            else if (!toDelete.Contains(pb)) toDelete.Add(pb);
            pb.CallOnDeleted();
            if (!TracksChanges) FlushChanges();
        }

        public void Delete(ICollection objects)
        {
            if (objects == null) return;
            foreach (object o in objects.Cast<object>().ToList()) Delete(o);
        }

        /// <summary>Writes the objects to save and to delete to the store: OnSaving, keys, rows, OnSaved.</summary>
        internal void FlushChanges()
        {
            if (IsObjectsSaving) return;
            CompleteConstruction();
            IsObjectsSaving = true;
            try
            {
                BeforeCommitTransaction?.Invoke(this, new SessionManipulationEventArgs(this));
                var processed = new HashSet<PersistentBase>();
                var saving = new List<PersistentBase>();
                while (true)
                {
                    var pending = toSave.Where(o => !processed.Contains(o) && !o.isDeleted).ToList();
                    if (pending.Count == 0) break;
                    foreach (PersistentBase o in pending)
                    {
                        processed.Add(o);
                        if (o.isDeleted) continue;
                        SavingObject?.Invoke(o);
                        o.isSaving = true;
                        try { o.CallOnSaving(); }
                        finally { o.isSaving = false; }
                        saving.Add(o);
                    }
                }
                saving.RemoveAll(o => o.isDeleted);
                var deleting = toDelete.ToList();
                InMemoryDataStore store = Store;
                if (this is NestedUnitOfWork nested) nested.CommitToParent(saving);
                else lock (store.SyncRoot)
                {
                    foreach (PersistentBase o in saving) AssignKey(o, store);
                    foreach (PersistentBase o in saving) WriteRows(o, store);
                    foreach (PersistentBase o in saving) WriteLinks(o, store);
                    // Deleting removes the object's rows from every table of its class. XPO, for
                    // classes with deferred deletion (the default for its persistent base
                    // classes), keeps the row and fills its GCRecord column, so queries with
                    // selectDeleted can still find it.
                    foreach (PersistentBase o in deleting) RemoveRows(o, store);
                }
                foreach (PersistentBase o in saving)
                {
                    toSaveSet.Remove(o); toSave.Remove(o);
                    newObjects.Remove(o);
                    o.isNew = false;
                    Register(o);
                }
                foreach (PersistentBase o in deleting)
                {
                    toDelete.Remove(o);
                    Unregister(o);
                }
                foreach (PersistentBase o in saving)
                {
                    o.isSaving = true;
                    try { o.CallOnSaved(); }
                    finally { o.isSaving = false; }
                }
                IsObjectsSaving = false;
                AfterCommitTransaction?.Invoke(this, new SessionManipulationEventArgs(this));
            }
            catch (Exception e)
            {
                IsObjectsSaving = false;
                var args = new SessionOperationFailEventArgs(e);
                FailedCommitTransaction?.Invoke(this, args);
                if (!args.Handled) throw;
            }
            finally { IsObjectsSaving = false; }
        }

        #endregion

        #region rows

        void AssignKey(PersistentBase o, InMemoryDataStore store)
        {
            XPClassInfo info = GetClassInfo(o);
            XPMemberInfo key = info.KeyProperty;
            if (key == null) throw new InvalidOperationException("The class " + info.FullName + " has no key.");
            object value = key.GetValue(o);
            Type kt = Nullable.GetUnderlyingType(key.MemberType) ?? key.MemberType;
            if (kt == typeof(Guid))
            {
                if ((value == null || (Guid)value == Guid.Empty) && key.IsAutoGenerate) key.SetValue(o, Guid.NewGuid());
            }
            else if (kt == typeof(int) || kt == typeof(long) || kt == typeof(short))
            {
                long n = value == null ? 0 : Convert.ToInt64(value);
                StoreTable table = store.GetTable(info.Table, true);
                table.KeyColumn = key.MappingField;
                if (o.isNew && n <= 0 && (key.IsAutoGenerate || n < 0))
                {
                    n = table.NextNumber();
                    table.UseNumber(n);
                    key.SetValue(o, Convert.ChangeType(n, kt));
                }
                else table.UseNumber(n);
            }
        }

        /// <summary>The value of a member as a row stores it: a reference by its key, a converted value by its storage form.</summary>
        internal object StorageValue(PersistentBase o, XPMemberInfo m)
        {
            object value = m.GetValue(o);
            if (m.ReferenceType != null) return value == null ? null : GetKeyValue(value);
            ValueConverter converter = m.Converter;
            if (converter != null) value = converter.ConvertToStorageType(value);
            if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            return value;
        }

        void WriteRows(PersistentBase o, InMemoryDataStore store)
        {
            XPClassInfo info = GetClassInfo(o);
            XPMemberInfo key = info.KeyProperty;
            object keyValue = key.GetValue(o);
            if (keyValue == null) throw new InvalidOperationException("The key " + info.FullName + "." + key.Name + " of an object to save is empty.");
            var rows = new Dictionary<string, StoreRow>(StringComparer.OrdinalIgnoreCase);
            long version = store.NextVersion();
            foreach (string tableName in info.Tables)
            {
                var row = new StoreRow { ObjectType = info.ClassType, Version = version };
                row[key.MappingField] = keyValue;
                rows[tableName] = row;
            }
            var snapshot = new Dictionary<string, object>();
            foreach (KeyValuePair<XPMemberInfo, string> entry in info.StorageMap)
            {
                object value = StorageValue(o, entry.Key);
                rows[entry.Value][entry.Key.MappingField] = value;
                snapshot[entry.Key.Name] = value;
            }
            string root = info.Table;
            if (!rows[root].Values.ContainsKey("ObjectType"))
                rows[root]["ObjectType"] = GetObjectType(info).Oid;
            // the service columns that direct SQL names: deleted rows are removed, so GCRecord stays null
            if (!rows[root].Values.ContainsKey("GCRecord")) rows[root]["GCRecord"] = null;
            if (!rows[root].Values.ContainsKey("OptimisticLockField")) rows[root]["OptimisticLockField"] = 0;
            foreach (KeyValuePair<string, StoreRow> entry in rows)
            {
                StoreTable table = store.GetTable(entry.Key, true);
                table.KeyColumn = key.MappingField;
                table.Put(keyValue, entry.Value);
            }
            o.snapshot = snapshot;
            o.loadedVersion = version;
        }

        void RemoveRows(PersistentBase o, InMemoryDataStore store)
        {
            XPClassInfo info = GetClassInfo(o);
            object keyValue = GetKeyValue(o);
            foreach (string tableName in info.Tables) store.GetTable(tableName, false)?.Remove(keyValue);
        }

        /// <summary>Many-to-many links are rows of an intermediate table named {element class}{collection} for each side
        /// (the side in the class first by name first), with a column per side named after its collection that holds
        /// the key of the objects it lists: Users_Roles holds a user key in Users and a role key in Roles.</summary>
        static string LinkTable(XPMemberInfo m, XPMemberInfo other, out bool mineFirst)
        {
            string a = m.CollectionElementType.ClassType.Name + m.Name, b = other.CollectionElementType.ClassType.Name + other.Name;
            int order = string.CompareOrdinal(m.Owner.ClassType.Name, other.Owner.ClassType.Name);
            mineFirst = order < 0 || (order == 0 && string.CompareOrdinal(m.Name, other.Name) <= 0);
            return mineFirst ? a + "_" + b : b + "_" + a;
        }

        void WriteLinks(PersistentBase o, InMemoryDataStore store)
        {
            foreach (KeyValuePair<string, XPBaseCollection> entry in o.collections)
            {
                XPMemberInfo m = entry.Value.OwnerMember;
                if (m == null || !m.IsManyToMany || !entry.Value.IsLoaded) continue;
                XPMemberInfo other = m.GetAssociatedMember();
                StoreTable table = store.GetTable(LinkTable(m, other, out _), true);
                object myKey = StoreTable.NormalizeKey(GetKeyValue(o));
                table.Rows.RemoveAll(r => Equals(StoreTable.NormalizeKey(r[other.Name]), myKey));
                foreach (object item in entry.Value)
                {
                    object itemKey = GetKeyValue(item);
                    var row = new StoreRow { Version = store.NextVersion() };
                    row[other.Name] = GetKeyValue(o);
                    row[m.Name] = itemKey;
                    table.Rows.RemoveAll(r => Equals(StoreTable.NormalizeKey(r[m.Name]), StoreTable.NormalizeKey(itemKey)) && Equals(StoreTable.NormalizeKey(r[other.Name]), myKey));
                    table.Rows.Add(row);
                }
            }
        }

        internal IEnumerable<object> LinkedKeys(PersistentBase owner, XPMemberInfo m)
        {
            XPMemberInfo other = m.GetAssociatedMember();
            InMemoryDataStore store = Store;
            lock (store.SyncRoot)
            {
                StoreTable table = store.GetTable(LinkTable(m, other, out _), false);
                if (table == null) return new object[0];
                object myKey = StoreTable.NormalizeKey(GetKeyValue(owner));
                return table.Rows.Where(r => Equals(StoreTable.NormalizeKey(r[other.Name]), myKey)).Select(r => r[m.Name]).ToList();
            }
        }

        void Register(PersistentBase o)
        {
            XPClassInfo info = GetClassInfo(o);
            object key = StoreTable.NormalizeKey(GetKeyValue(o));
            if (key == null || info.Table == null) return;
            if (!identityMap.TryGetValue(info.Table, out var map)) identityMap[info.Table] = map = new Dictionary<object, PersistentBase>();
            map[key] = o;
        }

        void Unregister(PersistentBase o)
        {
            XPClassInfo info = GetClassInfo(o);
            object key = StoreTable.NormalizeKey(GetKeyValue(o));
            if (key != null && info.Table != null && identityMap.TryGetValue(info.Table, out var map)) map.Remove(key);
        }

        /// <summary>The objects this session has read from the store (or saved to it).</summary>
        internal List<PersistentBase> LoadedObjects => identityMap.Values.SelectMany(m => m.Values).Distinct().ToList();

        PersistentBase FromMap(string table, object key)
        {
            key = StoreTable.NormalizeKey(key);
            return key != null && identityMap.TryGetValue(table, out var map) && map.TryGetValue(key, out PersistentBase o) ? o : null;
        }

        /// <summary>The session's instance for a stored row, made (or refreshed when unchanged here) from the row.</summary>
        PersistentBase Materialize(XPClassInfo info, StoreRow rootRow, InMemoryDataStore store)
        {
            XPClassInfo actual = info;
            Type rowType = RowType(rootRow, store);
            if (rowType != null && rowType != info.ClassType && info.ClassType.IsAssignableFrom(rowType))
                actual = GetClassInfo(rowType);
            else if (rowType != null && !info.ClassType.IsAssignableFrom(rowType)) return null;
            XPMemberInfo key = actual.KeyProperty;
            if (key == null) return null;
            object keyValue = rootRow[key.MappingField];
            PersistentBase existing = FromMap(info.Table, keyValue);
            if (existing != null)
            {
                if (existing.loadedVersion != rootRow.Version && existing.loadingCount == 0 && !toSaveSet.Contains(existing) && !existing.isDeleted)
                    Fill(existing, actual, keyValue, store);
                return existing;
            }
            if (actual.ClassType.IsAbstract) return null;
            PersistentBase created;
            loadingType = actual.ClassType;
            // a persistent class whose rows only the database brings may keep its constructor protected
            try { created = (PersistentBase)Activator.CreateInstance(actual.ClassType, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { this }, null); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { loadingType = null; }
            created.isNew = false;
            try
            {
                key.SetValue(created, keyValue);
                Register(created);
                Fill(created, actual, keyValue, store);
            }
            finally { created.loadingCount = 0; }
            return created;
        }

        void Fill(PersistentBase o, XPClassInfo info, object keyValue, InMemoryDataStore store)
        {
            var rows = new Dictionary<string, StoreRow>(StringComparer.OrdinalIgnoreCase);
            lock (store.SyncRoot)
                foreach (string t in info.Tables)
                {
                    StoreTable table = store.GetTable(t, false);
                    // rows that direct SQL added before any object of the table was saved
                    if (table != null && table.KeyColumn == null) table.KeyColumn = info.KeyProperty.MappingField;
                    rows[t] = table?.Find(keyValue);
                }
            StoreRow root = rows[info.Table];
            if (root == null) return;
            o.loadingCount++;
            o.loadedVersion = root.Version;
            try
            {
                o.CallOnLoading();
                var snapshot = new Dictionary<string, object>();
                foreach (KeyValuePair<XPMemberInfo, string> entry in info.StorageMap)
                {
                    StoreRow row = rows[entry.Value];
                    if (row == null || !row.Values.TryGetValue(entry.Key.MappingField, out object stored)) continue;
                    snapshot[entry.Key.Name] = stored;
                    object value = stored;
                    XPMemberInfo m = entry.Key;
                    if (m.ReferenceType != null) value = stored == null ? null : GetObjectByKey(m.ReferenceType, stored);
                    else if (m.Converter != null) value = m.Converter.ConvertFromStorageType(stored);
                    m.SetValue(o, value);
                }
                o.snapshot = snapshot;
                o.loadedVersion = root.Version;
                foreach (XPBaseCollection c in o.collections.Values) c.Invalidate();
                o.CallOnLoaded();
            }
            finally { o.loadingCount--; }
        }

        #endregion

        /// <summary>An object made as loaded (no AfterConstruction, not new to save), for rows of a query.</summary>
        internal object CreateLoaded(XPClassInfo info)
        {
            Type type = info.ClassType;
            if (!typeof(PersistentBase).IsAssignableFrom(type))
                return type.GetConstructor(new[] { typeof(Session) }) != null ? Activator.CreateInstance(type, this) : Activator.CreateInstance(type);
            loadingType = type;
            try { return Activator.CreateInstance(type, this); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { loadingType = null; }
        }

        #region queries

        /// <summary>Every object of a class (and its subclasses) that the store holds, as this session's instances.</summary>
        IEnumerable<PersistentBase> LoadAll(XPClassInfo info)
        {
            string table = info.Table;
            if (table == null) return Enumerable.Empty<PersistentBase>();
            InMemoryDataStore store = Store;
            List<StoreRow> rows;
            lock (store.SyncRoot) rows = store.GetTable(table, false)?.Rows.ToList() ?? new List<StoreRow>();
            var result = new List<PersistentBase>();
            foreach (StoreRow row in rows)
            {
                Type rowType = RowType(row, store);
                if (rowType != null && !info.ClassType.IsAssignableFrom(rowType)) continue;
                PersistentBase o = Materialize(info, row, store);
                if (o != null && info.ClassType.IsInstanceOfType(o)) result.Add(o);
            }
            return result;
        }

        /// <summary>The class of a row: the one its ObjectType column names (direct SQL may change it), else the class that wrote it; null for rows direct SQL added without one.</summary>
        Type RowType(StoreRow row, InMemoryDataStore store)
        {
            object oid = row["ObjectType"];
            if (oid is int || oid is long)
            {
                StoreRow typeRow;
                lock (store.SyncRoot) typeRow = store.GetTable("XPObjectType", false)?.Find(oid);
                if (typeRow?["TypeName"] is string typeName)
                {
                    if (row.ObjectType != null && row.ObjectType.FullName == typeName) return row.ObjectType;
                    XPClassInfo named = Dictionary.QueryClassInfo(null, typeName);
                    if (named != null) return named.ClassType;
                }
            }
            return row.ObjectType;
        }

        /// <summary>Objects of a class matching the criteria: from the store, or (in transaction) as this session has them.</summary>
        public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, bool selectDeleted, bool force)
            => GetObjects(classInfo, criteria, sorting, topSelectedRecords, selectDeleted, force, false);

        internal List<object> GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int top, bool selectDeleted, bool force, bool inTransaction)
        {
            IEnumerable<PersistentBase> candidates = LoadAll(classInfo);
            if (inTransaction && awaitingConstruction.Count > 0) CompleteConstruction();
            if (inTransaction)
                candidates = candidates.Where(o => !o.isDeleted).Concat(newObjects.Where(o => !o.isDeleted && classInfo.ClassType.IsInstanceOfType(o)));
            else
                candidates = candidates.Where(o => !o.isInvalidated);
            IEnumerable<object> result = candidates.Distinct();
            if (!ReferenceEquals(criteria, null))
            {
                var evaluator = new ExpressionEvaluator(classInfo.GetEvaluatorContextDescriptor(), criteria, CaseSensitive, Dictionary.CustomFunctionOperators);
                result = result.Where(evaluator.Fit);
            }
            List<object> list = Sort(result, sorting, classInfo);
            if (top > 0 && list.Count > top) list = list.Take(top).ToList();
            return list;
        }

        internal List<object> Sort(IEnumerable<object> items, SortingCollection sorting, XPClassInfo classInfo)
        {
            var list = items.ToList();
            if (sorting == null || sorting.Count == 0) return list;
            var evaluators = sorting.Cast<SortProperty>().Select(s => (s, new ExpressionEvaluator(classInfo.GetEvaluatorContextDescriptor(), s.Property, CaseSensitive, Dictionary.CustomFunctionOperators))).ToList();
            list.Sort((a, b) =>
            {
                foreach (var (s, e) in evaluators)
                {
                    object va = e.Evaluate(a), vb = e.Evaluate(b);
                    int c = ValueComparer.Compare(va, vb);
                    if (c != 0) return s.Direction == SortingDirection.Descending ? -c : c;
                }
                return 0;
            });
            return list;
        }

        public ICollection GetObjects(Type classType, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, bool selectDeleted, bool force)
            => GetObjects(GetClassInfo(classType), criteria, sorting, topSelectedRecords, selectDeleted, force);

        public ICollection<T> GetObjects<T>(CriteriaOperator criteria) => GetObjects(GetClassInfo(typeof(T)), criteria, null, 0, false, false, false).Cast<T>().ToList();

        public object FindObject(Type classType, CriteriaOperator criteria) => FindObject(PersistentCriteriaEvaluationBehavior.BeforeTransaction, classType, criteria);
        /// <summary>
        /// selectDeleted is ignored here and in the other FindObject overloads that take it, so
        /// objects already deleted are never found. In XPO, a true value includes objects kept with
        /// deferred deletion.
        /// </summary>
        public object FindObject(Type classType, CriteriaOperator criteria, bool selectDeleted) => FindObject(classType, criteria);
        public object FindObject(XPClassInfo classInfo, CriteriaOperator criteria) => FindObject(classInfo.ClassType, criteria);
        public object FindObject(PersistentCriteriaEvaluationBehavior behavior, Type classType, CriteriaOperator criteria) =>
            GetObjects(GetClassInfo(classType), criteria, null, 1, false, false, behavior == PersistentCriteriaEvaluationBehavior.InTransaction).FirstOrDefault();
        public object FindObject(PersistentCriteriaEvaluationBehavior behavior, Type classType, CriteriaOperator criteria, bool selectDeleted) => FindObject(behavior, classType, criteria);
        public T FindObject<T>(CriteriaOperator criteria) => (T)FindObject(typeof(T), criteria);
        public T FindObject<T>(CriteriaOperator criteria, bool selectDeleted) => (T)FindObject(typeof(T), criteria);
        public T FindObject<T>(PersistentCriteriaEvaluationBehavior behavior, CriteriaOperator criteria) => (T)FindObject(behavior, typeof(T), criteria);
        public T FindObject<T>(PersistentCriteriaEvaluationBehavior behavior, CriteriaOperator criteria, bool selectDeleted) => (T)FindObject(behavior, typeof(T), criteria);

        /// <summary>The object of a class with a key: this session's instance, a new object of the session, or one read from the store.</summary>
        public object GetObjectByKey(XPClassInfo classInfo, object id) => GetObjectByKey(classInfo, id, false);

        public object GetObjectByKey(XPClassInfo classInfo, object id, bool alwaysGetFromDb)
        {
            if (id == null || classInfo.Table == null) return null;
            if (id is PersistentBase pb) id = GetKeyValue(pb);
            Type keyType = classInfo.KeyProperty?.MemberType;
            if (keyType != null && !keyType.IsInstanceOfType(id))
            {
                try { id = ValueConvert.To(id, keyType); }
                catch (Exception) { return null; }
            }
            PersistentBase inMap = FromMap(classInfo.Table, id);
            if (inMap != null && !alwaysGetFromDb) return classInfo.ClassType.IsInstanceOfType(inMap) && !inMap.isInvalidated ? inMap : null;
            object nk = StoreTable.NormalizeKey(id);
            foreach (PersistentBase n in newObjects)
                if (classInfo.ClassType.IsInstanceOfType(n) && Equals(StoreTable.NormalizeKey(GetKeyValue(n)), nk)) return n;
            InMemoryDataStore store = Store;
            StoreRow row;
            lock (store.SyncRoot) row = store.GetTable(classInfo.Table, false)?.Find(id);
            if (row == null) return null;
            PersistentBase o = Materialize(classInfo, row, store);
            if (o != null && alwaysGetFromDb && !toSaveSet.Contains(o)) Fill(o, GetClassInfo(o), GetKeyValue(o), store);
            return o != null && classInfo.ClassType.IsInstanceOfType(o) ? o : null;
        }

        public object GetObjectByKey(Type classType, object id) => GetObjectByKey(GetClassInfo(classType), id, false);
        public object GetObjectByKey(Type classType, object id, bool alwaysGetFromDb) => GetObjectByKey(GetClassInfo(classType), id, alwaysGetFromDb);
        public T GetObjectByKey<T>(object id) => (T)GetObjectByKey(typeof(T), id);
        public T GetObjectByKey<T>(object id, bool alwaysGetFromDb) => (T)GetObjectByKey(typeof(T), id, alwaysGetFromDb);

        /// <summary>Reads the object back from the store (its changes here are lost).</summary>
        public object Reload(object theObject) => Reload(theObject, false);

        /// <summary>
        /// forceAggregatesReload is ignored: only the object itself is filled again from its rows.
        /// In XPO, a true value also reloads its aggregated objects.
        /// </summary>
        public object Reload(object theObject, bool forceAggregatesReload)
        {
            if (!(theObject is PersistentBase pb) || pb.isNew) return theObject;
            toSaveSet.Remove(pb); toSave.Remove(pb);
            XPClassInfo info = GetClassInfo(pb);
            Fill(pb, info, GetKeyValue(pb), Store);
            return theObject;
        }

        /// <summary>An expression (aggregate or plain) evaluated over the objects of a class matching the criteria.</summary>
        public object Evaluate(XPClassInfo classInfo, CriteriaOperator expression, CriteriaOperator criteria)
        {
            var objects = GetObjects(classInfo, criteria, null, 0, false, false, false);
            CriteriaOperator top = expression is AggregateOperand a && a.IsTopLevel ? expression : new AggregateOperand(null, expression, Aggregate.Single, null);
            return new Helpers.TopLevelAggregate(classInfo, top, CaseSensitive, Dictionary.CustomFunctionOperators).Evaluate(objects);
        }

        public object Evaluate(Type classType, CriteriaOperator expression, CriteriaOperator criteria) => Evaluate(GetClassInfo(classType), expression, criteria);
        /// <summary>The objects (in this session) whose references point at the object.</summary>
        public IList CollectReferencingObjects(object target, PersistentCriteriaEvaluationBehavior behavior, bool selectDeleted)
        {
            var result = new List<object>();
            if (!(target is PersistentBase)) return result;
            foreach (XPClassInfo info in AllPersistentClasses())
            {
                var refs = info.Members.Where(m => m.IsPersistent && m.ReferenceType != null && m.MemberType.IsInstanceOfType(target)).ToList();
                if (refs.Count == 0 || info.Table == null) continue;
                foreach (object o in GetObjects(info, null, null, 0, false, false, behavior == PersistentCriteriaEvaluationBehavior.InTransaction))
                    if (refs.Any(m => ReferenceEquals(m.GetValue(o), target)) && !result.Contains(o)) result.Add(o);
            }
            return result;
        }

        public IList CollectReferencingObjects(object target) => CollectReferencingObjects(target, PersistentCriteriaEvaluationBehavior.BeforeTransaction, false);

        IEnumerable<XPClassInfo> AllPersistentClasses()
        {
            var types = new HashSet<Type>();
            lock (Store.SyncRoot)
                foreach (string t in Store.TableNames)
                    foreach (StoreRow r in Store.GetTable(t, false).Rows)
                        if (r.ObjectType != null) types.Add(r.ObjectType);
            foreach (PersistentBase n in newObjects) types.Add(n.GetType());
            return types.Select(GetClassInfo).Where(c => c.IsPersistent);
        }

        #endregion

        #region associations

        internal XPBaseCollection CollectionOf(PersistentBase owner, XPMemberInfo member)
        {
            if (owner.collections.TryGetValue(member.Name, out XPBaseCollection c)) return c;
            object value = member.GetValue(owner);
            if (value is XPBaseCollection xc) return xc;
            c = new XPCollection(this, owner, member);
            owner.collections[member.Name] = c;
            return c;
        }

        /// <summary>Keeps the collection on the other side of an association in step with a changed reference.</summary>
        internal void ReferenceChanged(PersistentBase obj, string propertyName, PersistentBase oldOwner, PersistentBase newOwner)
        {
            XPMemberInfo m = GetClassInfo(obj).FindMember(propertyName);
            if (m == null || !m.IsAssociation || m.IsAssociationList) return;
            if (oldOwner != null) RemoveFromLoadedCollection(oldOwner, m, obj);
            XPMemberInfo back = m.GetAssociatedMember();
            if (newOwner != null && back != null && newOwner.collections.TryGetValue(back.Name, out XPBaseCollection c) && c.IsLoaded)
                c.AddSilently(obj);
        }

        void RemoveFromLoadedCollection(PersistentBase owner, XPMemberInfo referenceMember, PersistentBase obj)
        {
            XPMemberInfo back = referenceMember.GetAssociatedMember();
            if (back != null && owner.collections.TryGetValue(back.Name, out XPBaseCollection c) && c.IsLoaded) c.RemoveSilently(obj);
        }

        #endregion

        #region direct SQL

        public object ExecuteScalar(string sql) => Sql.Answer(this).Scalar(sql, null, null);
        public object ExecuteScalar(string sql, params object[] parameterValues) => Sql.Answer(this).Scalar(sql, null, parameterValues);
        public object ExecuteScalar(string sql, string[] parameterNames, object[] parameterValues) => Sql.Answer(this).Scalar(sql, parameterNames, parameterValues);
        public object ExecuteScalar(string sql, string[] parameterNames, QueryParameterCollection parameters) => Sql.Answer(this).Scalar(sql, parameterNames, parameters?.Select(p => p.Value).ToArray());
        public object ExecuteScalar(string sql, QueryParameterCollection parameters) => Sql.Answer(this).Scalar(sql, null, parameters?.Select(p => p.Value).ToArray());

        public int ExecuteNonQuery(string sql) => Sql.Answer(this).NonQuery(sql, null, null);
        public int ExecuteNonQuery(string sql, params object[] parameterValues) => Sql.Answer(this).NonQuery(sql, null, parameterValues);
        public int ExecuteNonQuery(string sql, string[] parameterNames, object[] parameterValues) => Sql.Answer(this).NonQuery(sql, parameterNames, parameterValues);
        public int ExecuteNonQuery(string sql, QueryParameterCollection parameters) => Sql.Answer(this).NonQuery(sql, null, parameters?.Select(p => p.Value).ToArray());

        public SelectedData ExecuteQuery(string sql) => Sql.Answer(this).Query(sql, null, null);
        public SelectedData ExecuteQuery(string sql, params object[] parameterValues) => Sql.Answer(this).Query(sql, null, parameterValues);
        public SelectedData ExecuteQuery(string sql, string[] parameterNames, object[] parameterValues) => Sql.Answer(this).Query(sql, parameterNames, parameterValues);
        public SelectedData ExecuteQuery(string sql, QueryParameterCollection parameters) => Sql.Answer(this).Query(sql, null, parameters?.Select(p => p.Value).ToArray());
        public SelectedData ExecuteQueryWithMetadata(string sql) => Sql.Answer(this).Query(sql, null, null, true);

        public SelectedData ExecuteSproc(string sprocName, params OperandValue[] parameters) => Sql.Answer(this).Sproc(sprocName, parameters);
        public SelectedData ExecuteSproc(string sprocName, QueryParameterCollection parameters) => Sql.Answer(this).Sproc(sprocName, parameters?.ToArray());

        public ICollection<T> GetObjectsFromQuery<T>(string q) => Sql.Answer(this).Objects<T>(null, q, null, null);
        public ICollection<T> GetObjectsFromQuery<T>(string q, params object[] parameterValues) => Sql.Answer(this).Objects<T>(null, q, null, parameterValues);
        public ICollection<T> GetObjectsFromQuery<T>(string q, string[] parameterNames, object[] parameterValues) => Sql.Answer(this).Objects<T>(null, q, parameterNames, parameterValues);
        public ICollection<T> GetObjectsFromQuery<T>(string q, QueryParameterCollection parameters) => Sql.Answer(this).Objects<T>(null, q, null, parameters?.Select(p => p.Value).ToArray());
        /// <summary>Objects from a query whose result columns fill the given members in order.</summary>
        public ICollection<T> GetObjectsFromQuery<T>(IList<XPMemberInfo> members, string q, string[] parameterNames, object[] parameterValues) => Sql.Answer(this).Objects<T>(members, q, parameterNames, parameterValues);
        public ICollection<T> GetObjectsFromSproc<T>(string sprocName, params OperandValue[] parameters) => Sql.Answer(this).ObjectsFromSproc<T>(sprocName, parameters);

        #endregion

        public IQueryable<T> Query<T>() => new XPQuery<T>(this);
        public IQueryable<T> QueryInTransaction<T>() => new XPQuery<T>(this, true);

        /// <summary>
        /// Disconnect does nothing in this stub, unlike XPO, where it disconnects the session from
        /// its data layer and disposes the objects passed as disposeOnDisconnect.
        /// </summary>
        public virtual void Disconnect() { }

        /// <summary>
        /// Disposing only runs the Component base disposal here; the session is not disconnected,
        /// and its pending changes and loaded objects stay as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>A session whose changes are written on CommitChanges.</summary>
    public class UnitOfWork : Session
    {
        public UnitOfWork() { }
        public UnitOfWork(IDataLayer layer, params IDisposable[] disposeOnDisconnect) : base(layer, disposeOnDisconnect) { }

        internal override bool TracksChanges => true;
        public override bool InTransaction => true;

        public void CommitChanges() => FlushChanges();
        public override void CommitTransaction() => FlushChanges();
        public override void RollbackTransaction() => DropChanges();
    }

    /// <summary>A unit of work inside another session: it works on copies of the parent's objects and its commit
    /// writes the values changed in it into the parent's objects (the parent's own commit writes them to the store).</summary>
    public class NestedUnitOfWork : UnitOfWork
    {
        readonly Dictionary<PersistentBase, PersistentBase> parentObjects = new Dictionary<PersistentBase, PersistentBase>();
        internal NestedUnitOfWork(Session parent) : base(parent.DataLayer) { Parent = parent; }
        public Session Parent { get; }

        /// <summary>This unit of work's object for a parent's one: a saved, unchanged object as the store has it, else a copy with the parent's values.</summary>
        internal object GetNestedObject(object obj)
        {
            if (!(obj is PersistentBase p) || p.Session != Parent || !GetClassInfo(p).IsPersistent) return obj;
            if (!p.isNew && !Parent.IsObjectToSave(p)) return GetObjectByKey(p.GetType(), GetKeyValue(p));
            PersistentBase copy = parentObjects.FirstOrDefault(e => e.Value == p).Key;
            if (copy != null) return copy;
            parentObjects[copy = (PersistentBase)CreateLoaded(GetClassInfo(p))] = p;
            CopyValues(p, copy, GetNestedObject);
            copy.loadingCount = 0;
            copy.snapshot = Snapshot(copy);
            return copy;
        }

        /// <summary>Writes the members changed here (of a new object, those that differ from the parent's new one) into the
        /// parent's objects, whose own object space works out what follows from them.</summary>
        internal void CommitToParent(IEnumerable<PersistentBase> saving)
        {
            foreach (PersistentBase o in saving)
            {
                PersistentBase to = ParentObject(o);
                if (o.isNew) o.snapshot = Snapshot(to);
                CopyValues(o, to, r => ParentObject((PersistentBase)r), o.snapshot);
                o.snapshot = Snapshot(o);
            }
        }

        Dictionary<string, object> Snapshot(PersistentBase o) => GetClassInfo(o).StorageMap.Keys.ToDictionary(m => m.Name, m => StorageValue(o, m));

        /// <summary>The parent's object for one of this unit of work (a new one made there for an object new here).</summary>
        PersistentBase ParentObject(PersistentBase o)
        {
            if (!parentObjects.TryGetValue(o, out PersistentBase p))
                parentObjects[o] = p = (PersistentBase)Parent.GetObjectByKey(o.GetType(), GetKeyValue(o)) ?? (PersistentBase)GetClassInfo(o).CreateNewObject(Parent);
            return p;
        }

        /// <summary>Copies the members that differ from the unchanged values given (all without them), references first: a new line
        /// is linked to its document before its amounts are worked out there.</summary>
        void CopyValues(PersistentBase from, PersistentBase to, Func<object, object> counterpart, Dictionary<string, object> unchanged = null)
        {
            foreach (XPMemberInfo m in GetClassInfo(from).StorageMap.Keys.OrderBy(m => m.ReferenceType == null))
            {
                if (unchanged != null && Equals(StorageValue(from, m), unchanged.TryGetValue(m.Name, out object stored) ? stored : null)) continue;
                object value = m.GetValue(from);
                m.SetValue(to, value is PersistentBase ? counterpart(value) : value);
            }
        }
    }

    internal static class ValueComparer
    {
        static readonly ExpressionEvaluator comparer = new ExpressionEvaluator(null, null);
        public static int Compare(object a, object b) => comparer.Compare(a, b);
    }
}

namespace DevExpress.Xpo.Helpers
{
    /// <summary>Evaluates a top-level aggregate over a set of objects.</summary>
    internal sealed class TopLevelAggregate
    {
        readonly XPClassInfo classInfo;
        readonly AggregateOperand aggregate;
        readonly bool caseSensitive;
        readonly ICollection<ICustomFunctionOperator> functions;

        public TopLevelAggregate(XPClassInfo classInfo, CriteriaOperator aggregate, bool caseSensitive, ICollection<ICustomFunctionOperator> functions)
        {
            this.classInfo = classInfo; this.aggregate = (AggregateOperand)aggregate; this.caseSensitive = caseSensitive; this.functions = functions;
        }

        public object Evaluate(IEnumerable objects)
        {
            var evaluator = new ExpressionEvaluator(classInfo.GetEvaluatorContextDescriptor(),
                new AggregateOperand(new OperandProperty("Items"), aggregate.AggregatedExpression, aggregate.AggregateType, aggregate.Condition), caseSensitive, functions);
            return evaluator.Evaluate(new Dictionary<string, object> { { "Items", objects } });
        }
    }
}
