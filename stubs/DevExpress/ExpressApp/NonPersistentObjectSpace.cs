// Stand-in for the vendor's application framework (DevExpress.ExpressApp): an object space for
// objects that are not stored: it keeps the objects created or taken in, and commits nothing to a store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.ExpressApp
{
    public class NonPersistentObjectSpace : IObjectSpace
    {
        readonly List<object> objects = new List<object>();
        readonly List<object> modified = new List<object>();
        readonly List<object> deleted = new List<object>();

        public object Owner { get; set; }
        public bool IsModified => modified.Count > 0 || deleted.Count > 0;
        public bool IsDisposed { get; private set; }
        public bool NonPersistentChangesEnabled { get; set; } = true;
        public IList ModifiedObjects => modified.ToList();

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

        /// <summary>Takes an object in (so the object space finds it and follows its changes).</summary>
        public object GetObject(object obj)
        {
            if (obj != null && !objects.Contains(obj))
            {
                objects.Add(obj);
                if (obj is INotifyPropertyChanged notifying)
                    notifying.PropertyChanged += (s, e) => { SetModified(s); ObjectChanged?.Invoke(this, new ObjectChangedEventArgs(s, e.PropertyName, null, null)); };
            }
            return obj;
        }

        public T GetObject<T>(T obj) => (T)GetObject((object)obj);
        public object CreateObject(Type type) { object obj = GetObject(Activator.CreateInstance(type)); SetModified(obj); return obj; }
        public T CreateObject<T>() => (T)CreateObject(typeof(T));
        public object GetObjectByKey(Type type, object key) => objects.FirstOrDefault(o => type.IsInstanceOfType(o) && Equals(GetKeyValue(o), key));
        public T GetObjectByKey<T>(object key) => (T)GetObjectByKey(typeof(T), key);
        public object GetKeyValue(object obj) => XafTypesInfo.Instance.FindTypeInfo(obj.GetType()).KeyMember?.GetValue(obj);
        /// <summary>
        /// The key text comes back as the string itself, not converted to the key member's type as
        /// in XAF. So GetObjectByKey with this result finds an object here only when its key value
        /// is that same string.
        /// </summary>
        public object GetObjectKey(Type type, string keyText) => keyText;
        public object FindObject(Type type, CriteriaOperator criteria) => GetObjects(type, criteria).Cast<object>().FirstOrDefault();
        public object FindObject(Type type, CriteriaOperator criteria, bool inTransaction) => FindObject(type, criteria);
        public T FindObject<T>(CriteriaOperator criteria) => (T)FindObject(typeof(T), criteria);
        public T FindObject<T>(CriteriaOperator criteria, bool inTransaction) => FindObject<T>(criteria);
        public IList GetObjects(Type type) => GetObjects(type, null);

        public IList GetObjects(Type type, CriteriaOperator criteria)
        {
            var evaluator = ReferenceEquals(criteria, null) ? null : new ExpressionEvaluator(EvaluatorContextDescriptorDefault.Instance, criteria);
            return objects.Where(o => type.IsInstanceOfType(o) && !deleted.Contains(o) && (evaluator == null || evaluator.Fit(o))).ToList();
        }

        public IList<T> GetObjects<T>() => GetObjects(typeof(T)).Cast<T>().ToList();
        public IList<T> GetObjects<T>(CriteriaOperator criteria) => GetObjects(typeof(T), criteria).Cast<T>().ToList();
        public IList<T> GetObjects<T>(CriteriaOperator criteria, bool inTransaction) => GetObjects<T>(criteria);

        public void Delete(object obj)
        {
            IList list = obj as IList ?? new[] { obj };
            deleted.AddRange(list.Cast<object>());
        }

        public void SetModified(object obj) { if (obj != null && !modified.Contains(obj)) modified.Add(obj); }
        public void SetModified(object obj, DC.IMemberInfo memberInfo) => SetModified(obj);
        public void RemoveFromModifiedObjects(object obj) => modified.Remove(obj);
        public bool IsNewObject(object obj) => false;
        public bool IsObjectToSave(object obj) => modified.Contains(obj);
        public bool IsObjectToDelete(object obj) => deleted.Contains(obj);
        public bool IsDeletedObject(object obj) => deleted.Contains(obj);
        public bool IsDisposedObject(object obj) => IsDisposed;
        public IEnumerable GetObjectsToSave(bool includeParent) => modified.ToList();
        public IEnumerable GetObjectsToDelete(bool includeParent) => deleted.ToList();
        public object ReloadObject(object obj) => obj;

        public void CommitChanges()
        {
            var committing = new CancelEventArgs();
            Committing?.Invoke(this, committing);
            if (committing.Cancel) return;
            var custom = new HandledEventArgs();
            // Handled is never read here, so the saving events, the removal of deleted objects and
            // the clearing of both lists still follow. In XAF a handler that sets Handled replaces
            // the default commit.
            CustomCommitChanges?.Invoke(this, custom);
            foreach (object obj in modified.ToList()) { ObjectSaving?.Invoke(this, new ObjectManipulatingEventArgs(obj)); ObjectSaved?.Invoke(this, new ObjectManipulatingEventArgs(obj)); }
            objects.RemoveAll(deleted.Contains);
            modified.Clear(); deleted.Clear();
            Committed?.Invoke(this, EventArgs.Empty);
        }

        public void Rollback()
        {
            CustomRollBack?.Invoke(this, new HandledEventArgs());
            modified.Clear(); deleted.Clear();
            Reloaded?.Invoke(this, EventArgs.Empty);
        }

        public void Refresh()
        {
            var refreshing = new CancelEventArgs();
            Refreshing?.Invoke(this, refreshing);
            if (refreshing.Cancel) return;
            CustomRefresh?.Invoke(this, new HandledEventArgs());
            Reloaded?.Invoke(this, EventArgs.Empty);
        }

        public IObjectSpace CreateNestedObjectSpace() => new NonPersistentObjectSpace();

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
