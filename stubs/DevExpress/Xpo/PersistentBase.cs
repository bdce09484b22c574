// Stand-in for the vendor's object layer (DevExpress.Xpo): the persistent object base classes, their
// property storage, change notification and life cycle.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public interface IXPSimpleObject
    {
        Session Session { get; }
        XPClassInfo ClassInfo { get; }
    }

    public interface IXPInvalidateableObject
    {
        bool IsInvalidated { get; }
    }

    public class ObjectChangeEventArgs : EventArgs
    {
        public ObjectChangeEventArgs(Session session, object obj, ObjectChangeReason reason, string propertyName, object oldValue, object newValue)
        {
            Session = session; Object = obj; Reason = reason; PropertyName = propertyName; OldValue = oldValue; NewValue = newValue;
        }
        public ObjectChangeEventArgs(object obj, string propertyName, object oldValue, object newValue)
            : this(null, obj, ObjectChangeReason.PropertyChanged, propertyName, oldValue, newValue) { }
        public Session Session { get; }
        public object Object { get; }
        public ObjectChangeReason Reason { get; }
        public string PropertyName { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public enum ObjectChangeReason { PropertyChanged, Reset, BeginEdit, EndEdit, CancelEdit, Delete, Saving, Saved }

    public delegate void ObjectChangeEventHandler(object sender, ObjectChangeEventArgs e);

    public abstract class PersistentBase : IXPSimpleObject, IXPClassInfoProvider, ISessionProvider, IXPInvalidateableObject, INotifyPropertyChanged
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal Dictionary<string, object> snapshot = new Dictionary<string, object>();
        internal readonly Dictionary<string, XPBaseCollection> collections = new Dictionary<string, XPBaseCollection>();
        internal long loadedVersion;
        internal bool isNew;
        internal int loadingCount;
        internal bool isSaving;
        internal bool isDeleted;
        internal bool isInvalidated;
        Session session;

        protected PersistentBase() : this(null) { }

        protected PersistentBase(Session session)
        {
            this.session = session ?? Session.DefaultSession;
            if (this.session.TakeLoadingObject(this)) return;
            this.session.RegisterNew(this);
            // AfterConstruction is put off here until the subclass constructor bodies have
            // finished, and runs at the object's first use after them; XPO calls it from the base
            // constructor, before those bodies run.
            if (ConstructionTracker.HasConstructorBody(this))
            {
                // AfterConstruction runs once the constructor body is done: at the first use of the object after it
                awaitingAfterConstruction = true;
                this.session.AwaitConstruction(this);
            }
            else AfterConstruction();
        }

        internal bool awaitingAfterConstruction;

        /// <summary>Runs AfterConstruction of a new object whose constructor body has finished.</summary>
        internal void EnsureConstructed()
        {
            if (!awaitingAfterConstruction || ConstructionTracker.InConstructor(this)) return;
            awaitingAfterConstruction = false;
            session.ConstructionDone(this);
            AfterConstruction();
        }

        [Browsable(false), NonPersistent]
        public Session Session => session;

        [Browsable(false), NonPersistent]
        public XPClassInfo ClassInfo
        {
            get
            {
                EnsureConstructed();
                return session.GetClassInfo(GetType());
            }
        }

        [Browsable(false), NonPersistent]
        public bool IsLoading => loadingCount > 0;

        [Browsable(false), NonPersistent]
        public bool IsSaving => isSaving;

        [Browsable(false), NonPersistent]
        public bool IsDeleted => isDeleted;

        [Browsable(false), NonPersistent]
        public bool IsInvalidated => isInvalidated;

        [Browsable(false), NonPersistent]
        public object This => this;

        public event PropertyChangedEventHandler PropertyChanged;
        public event ObjectChangeEventHandler Changed;

        public virtual void AfterConstruction() { }
        protected virtual void OnLoading() { }
        protected virtual void OnLoaded() { }
        protected virtual void OnSaving() { }
        protected virtual void OnSaved() { }
        protected virtual void OnDeleting() { }
        protected virtual void OnDeleted() { }

        internal void CallOnLoading() => OnLoading();
        internal void CallOnLoaded() => OnLoaded();
        internal void CallOnSaving() => OnSaving();
        internal void CallOnSaved() => OnSaved();
        internal void CallOnDeleting() => OnDeleting();
        internal void CallOnDeleted() => OnDeleted();

        /// <summary>Raises the change: marks the object to save and tells PropertyChanged and Changed listeners.</summary>
        protected virtual void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (IsLoading) return;
            session.MarkChanged(this);
            TriggerObjectChanged(new ObjectChangeEventArgs(session, this, ObjectChangeReason.PropertyChanged, propertyName, oldValue, newValue));
            RaisePropertyChangedEvent(propertyName);
        }

        protected void OnChanged(string propertyName) => OnChanged(propertyName, null, null);

        /// <summary>Raises the change of a member from outside the object (an editor's object space).</summary>
        internal void FireChanged(string propertyName, object newValue) => OnChanged(propertyName, null, newValue);

        protected void OnChanged() => OnChanged(string.Empty, null, null);

        protected virtual void TriggerObjectChanged(ObjectChangeEventArgs args)
        {
            Changed?.Invoke(this, args);
            session.RaiseObjectChanged(this, args);
        }

        protected virtual void RaisePropertyChangedEvent(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>Sets a field of a property; a change raises OnChanged (not while loading) and keeps associations in step.</summary>
        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            EnsureConstructed();
            T old = propertyValueHolder;
            if (EqualityComparer<T>.Default.Equals(old, newValue)) return false;
            propertyValueHolder = newValue;
            AfterValueSet(propertyName, old, newValue);
            return true;
        }

        protected bool SetPropertyValue<T>(string propertyName, T newValue) => SetPropertyValue(propertyName, (object)newValue);

        /// <summary>Sets the value of the calling property (its name is given by the compiler).</summary>
        protected bool SetPropertyValue<T>(T newValue, [CallerMemberName] object propertyName = null) => SetPropertyValue((string)propertyName, (object)newValue);

        protected bool SetPropertyValue(string propertyName, object newValue)
        {
            EnsureConstructed();
            values.TryGetValue(propertyName, out object old);
            if (Equals(old, newValue)) return false;
            values[propertyName] = newValue;
            AfterValueSet(propertyName, old, newValue);
            return true;
        }

        void AfterValueSet(string propertyName, object old, object newValue)
        {
            if (IsLoading) return;
            if (old is PersistentBase || newValue is PersistentBase)
                session.ReferenceChanged(this, propertyName, old as PersistentBase, newValue as PersistentBase);
            OnChanged(propertyName, old, newValue);
            session.MarkChanged(this);
        }

        protected object GetPropertyValue(string propertyName)
        {
            EnsureConstructed();
            values.TryGetValue(propertyName, out object value);
            return value;
        }

        protected T GetPropertyValue<T>([CallerMemberName] string propertyName = null)
        {
            object value = GetPropertyValue(propertyName);
            return value == null ? default(T) : (T)ValueConvert.To(value, typeof(T));
        }

        /// <summary>
        /// Delayed properties are held and read like any other value here; XPO loads a delayed
        /// value from the store only on its first read.
        /// </summary>
        protected T GetDelayedPropertyValue<T>(string propertyName) => GetPropertyValue<T>(propertyName);
        protected object GetDelayedPropertyValue(string propertyName) => GetPropertyValue(propertyName);
        protected bool SetDelayedPropertyValue<T>(string propertyName, T newValue) => SetPropertyValue(propertyName, (object)newValue);
        protected bool SetDelayedPropertyValue(string propertyName, object newValue) => SetPropertyValue(propertyName, newValue);

        /// <summary>The value of a member (a property path, an alias, a field) of this object.</summary>
        public object GetMemberValue(string propertyName)
        {
            XPMemberInfo member = ClassInfo.FindMember(propertyName);
            if (member != null && member.Owner.ClassType.IsAssignableFrom(GetType()) && propertyName.IndexOf('.') < 0)
                return member.GetValue(this);
            if (propertyName.IndexOf('.') >= 0)
            {
                object current = this;
                foreach (string part in propertyName.Split('.'))
                {
                    if (current == null) return null;
                    current = XpoEvaluatorContextDescriptor.Instance.GetPropertyValue(current, part);
                }
                return current;
            }
            return EvaluatorContextDescriptorDefault.ReadMember(this, propertyName);
        }

        public void SetMemberValue(string propertyName, object newValue)
        {
            XPMemberInfo member = ClassInfo.FindMember(propertyName);
            if (member == null) throw new DevExpress.Xpo.DB.Exceptions.PropertyMissingException(GetType().FullName, propertyName);
            member.SetValue(this, newValue);
        }

        /// <summary>The value of the PersistentAlias expression of a property.</summary>
        protected object EvaluateAlias([CallerMemberName] string propertyName = null)
        {
            XPMemberInfo member = ClassInfo.GetMember(propertyName);
            string alias = member.AliasExpression ?? throw new InvalidOperationException("'" + propertyName + "' has no PersistentAlias.");
            return Evaluate(CriteriaCache.Parse(alias));
        }

        public object Evaluate(CriteriaOperator expression) =>
            new ExpressionEvaluator(ClassInfo.GetEvaluatorContextDescriptor(), expression, session.CaseSensitive, session.Dictionary.CustomFunctionOperators).Evaluate(this);

        public object Evaluate(string expression) => Evaluate(CriteriaOperator.Parse(expression));

        protected XPCollection<T> GetCollection<T>([CallerMemberName] string propertyName = null) where T : class
        {
            EnsureConstructed();
            if (collections.TryGetValue(propertyName, out XPBaseCollection existing)) return (XPCollection<T>)existing;
            var collection = new XPCollection<T>(session, this, ClassInfo.GetMember(propertyName));
            collections[propertyName] = collection;
            return collection;
        }

        protected XPCollection GetCollection(string propertyName)
        {
            if (collections.TryGetValue(propertyName, out XPBaseCollection existing)) return (XPCollection)existing;
            XPCollection collection = CreateCollection(ClassInfo.GetMember(propertyName));
            collections[propertyName] = collection;
            return collection;
        }

        protected virtual XPCollection CreateCollection(XPMemberInfo property) => new XPCollection(session, this, property);

        public virtual void Save() => session.Save(this);

        public virtual void Delete() => session.Delete(this);

        public void Reload() => session.Reload(this);
    }

    public abstract class XPBaseObject : PersistentBase, IEditableObject
    {
        protected XPBaseObject() { }
        protected XPBaseObject(Session session) : base(session) { }

        /// <summary>
        /// Edit scopes do nothing here; XPO's XPBaseObject saves the values at BeginEdit and puts
        /// them back on CancelEdit.
        /// </summary>
        void IEditableObject.BeginEdit() { }
        void IEditableObject.EndEdit() { }
        void IEditableObject.CancelEdit() { }
    }

    /// <summary>
    /// Adds nothing here; XPO's XPCustomObject brings deferred deletion and optimistic locking.
    /// </summary>
    public abstract class XPCustomObject : XPBaseObject
    {
        protected XPCustomObject() { }
        protected XPCustomObject(Session session) : base(session) { }
    }

    public abstract class XPLiteObject : XPBaseObject
    {
        protected XPLiteObject() { }
        protected XPLiteObject(Session session) : base(session) { }
    }

    /// <summary>A persistent object with an auto-generated int key, Oid.</summary>
    public abstract class XPObject : XPCustomObject
    {
        int oid = -1;
        protected XPObject() { }
        protected XPObject(Session session) : base(session) { }

        [Key(true), Persistent("OID")]
        public int Oid
        {
            get => oid;
            set => SetPropertyValue(nameof(Oid), ref oid, value);
        }
    }

    /// <summary>Tells whether a new object's constructors do work of their own after the base constructor,
    /// and whether one of them is still running.</summary>
    internal static class ConstructionTracker
    {
        static readonly Dictionary<Type, bool> typesWithBodies = new Dictionary<Type, bool>();

        public static bool HasConstructorBody(PersistentBase obj)
        {
            Type type = obj.GetType();
            lock (typesWithBodies)
            {
                if (!typesWithBodies.TryGetValue(type, out bool any))
                {
                    for (Type t = type; t != null && t.Assembly != typeof(PersistentBase).Assembly; t = t.BaseType)
                        any |= t.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                            .Any(HasBody);
                    typesWithBodies[type] = any;
                }
                if (!any) return false;
            }
            // the constructors running now (this object's) decide
            foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace(false).GetFrames() ?? new System.Diagnostics.StackFrame[0])
                if (frame.GetMethod() is System.Reflection.ConstructorInfo c && c.DeclaringType.IsAssignableFrom(type)
                    && c.DeclaringType.Assembly != typeof(PersistentBase).Assembly && HasBody(c))
                    return true;
            return false;
        }

        /// <summary>A constructor whose code, after any field initializers, is more than the call of another constructor.</summary>
        static bool HasBody(System.Reflection.ConstructorInfo ctor)
        {
            byte[] il = ctor.GetMethodBody()?.GetILAsByteArray();
            if (il == null) return false;
            int end = il.Length;
            if (end > 0 && il[end - 1] == 0x2A) end--;
            while (end > 0 && il[end - 1] == 0x00) end--;
            if (end < 5 || il[end - 5] != 0x28) return true;
            try { return !(ctor.Module.ResolveMethod(BitConverter.ToInt32(il, end - 4)) is System.Reflection.ConstructorInfo); }
            catch (Exception) { return true; }
        }

        public static bool InConstructor(PersistentBase obj)
        {
            Type type = obj.GetType();
            foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace(false).GetFrames() ?? new System.Diagnostics.StackFrame[0])
                if (frame.GetMethod() is System.Reflection.ConstructorInfo c && c.DeclaringType.IsAssignableFrom(type)
                    && c.DeclaringType.Assembly != typeof(PersistentBase).Assembly)
                    return true;
            return false;
        }
    }

    internal static class CriteriaCache
    {
        static readonly Dictionary<string, CriteriaOperator> cache = new Dictionary<string, CriteriaOperator>();
        public static CriteriaOperator Parse(string text)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(text, out CriteriaOperator op)) cache[text] = op = CriteriaOperator.Parse(text);
                return op;
            }
        }
    }
}

namespace DevExpress.Xpo.Helpers
{
    public interface IXPClassInfoProvider
    {
        Metadata.XPClassInfo ClassInfo { get; }
    }

    public interface ISessionProvider
    {
        Session Session { get; }
    }

    /// <summary>Reads members of persistent objects (aliases, fields, references) for the evaluator, and joins other classes through the object's session.</summary>
    public class XpoEvaluatorContextDescriptor : EvaluatorContextDescriptor
    {
        public static readonly XpoEvaluatorContextDescriptor Instance = new XpoEvaluatorContextDescriptor();

        public override object GetPropertyValue(object source, string memberName)
        {
            if (source is PersistentBase pb)
            {
                if (string.Equals(memberName, "This", StringComparison.OrdinalIgnoreCase)) return source;
                XPMemberInfo member = pb.ClassInfo.FindMember(memberName);
                if (member != null && member.Owner.ClassType.IsInstanceOfType(source)) return member.GetValue(source);
            }
            return EvaluatorContextDescriptorDefault.ReadMember(source, memberName);
        }

        public override System.Collections.IEnumerable GetQueryContexts(object source, string queryTypeName)
        {
            Session session = (source as IXPSimpleObject)?.Session ?? throw new InvalidOperationException("A join needs a persistent object.");
            XPClassInfo info = session.Dictionary.FindClassByName(queryTypeName) ?? throw new InvalidOperationException("Unknown class " + queryTypeName);
            return session.GetObjects(info, null, null, 0, false, true, true);
        }
    }
}
