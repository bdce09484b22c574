// Stand-in for the vendor's application framework (DevExpress.ExpressApp): the object space a view
// works in (create, find, change, delete, commit with validation first, roll back), and its events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Data.Filtering;

namespace DevExpress.ExpressApp
{
    public interface IObjectSpace : IDisposable
    {
        object Owner { get; set; }
        bool IsModified { get; }
        bool IsDisposed { get; }
        bool NonPersistentChangesEnabled { get; set; }
        IList ModifiedObjects { get; }

        event EventHandler<ObjectChangedEventArgs> ObjectChanged;
        event EventHandler<CancelEventArgs> Committing;
        event EventHandler Committed;
        event EventHandler<ObjectManipulatingEventArgs> ObjectSaving;
        event EventHandler<ObjectManipulatingEventArgs> ObjectSaved;
        event EventHandler<CancelEventArgs> Refreshing;
        event EventHandler Reloaded;
        event EventHandler<HandledEventArgs> CustomCommitChanges;
        event EventHandler<HandledEventArgs> CustomRollBack;
        event EventHandler<HandledEventArgs> CustomRefresh;
        event EventHandler Disposed;

        object CreateObject(Type type);
        T CreateObject<T>();
        object GetObject(object obj);
        T GetObject<T>(T obj);
        object GetObjectByKey(Type type, object key);
        T GetObjectByKey<T>(object key);
        object GetKeyValue(object obj);
        object GetObjectKey(Type type, string keyText);
        object FindObject(Type type, CriteriaOperator criteria);
        object FindObject(Type type, CriteriaOperator criteria, bool inTransaction);
        T FindObject<T>(CriteriaOperator criteria);
        T FindObject<T>(CriteriaOperator criteria, bool inTransaction);
        IList GetObjects(Type type);
        IList GetObjects(Type type, CriteriaOperator criteria);
        IList<T> GetObjects<T>();
        IList<T> GetObjects<T>(CriteriaOperator criteria);
        IList<T> GetObjects<T>(CriteriaOperator criteria, bool inTransaction);
        void Delete(object obj);
        void SetModified(object obj);
        void SetModified(object obj, DC.IMemberInfo memberInfo);
        void RemoveFromModifiedObjects(object obj);
        bool IsNewObject(object obj);
        bool IsObjectToSave(object obj);
        bool IsObjectToDelete(object obj);
        bool IsDeletedObject(object obj);
        bool IsDisposedObject(object obj);
        IEnumerable GetObjectsToSave(bool includeParent);
        IEnumerable GetObjectsToDelete(bool includeParent);
        object ReloadObject(object obj);
        void CommitChanges();
        void Rollback();
        void Refresh();
        IObjectSpace CreateNestedObjectSpace();
    }

    /// <summary>
    /// This interface declares no members here; in XAF a nested object space also exposes its
    /// ParentObjectSpace.
    /// </summary>
    public interface INestedObjectSpace : IObjectSpace { }

    public interface IObjectSpaceProvider
    {
        IObjectSpace CreateObjectSpace();
        IObjectSpace CreateUpdatingObjectSpace(bool allowUpdateSchema);
        void UpdateSchema(IEnumerable<Type> types);
    }

    public class ObjectChangedEventArgs : ObjectManipulatingEventArgs
    {
        public ObjectChangedEventArgs(object obj, string propertyName, object oldValue, object newValue) : base(obj)
        {
            PropertyName = propertyName; OldValue = oldValue; NewValue = newValue;
        }
        public string PropertyName { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public class ObjectManipulatingEventArgs : EventArgs
    {
        public ObjectManipulatingEventArgs(object obj) { Object = obj; }
        public object Object { get; }
    }

    /// <summary>An application-level message for the user: the commit or action stops with this text.</summary>
    public class UserFriendlyException : Exception
    {
        public UserFriendlyException(string message) : base(message) { }
        public UserFriendlyException(Exception innerException) : base(innerException.Message, innerException) { }
        public UserFriendlyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
