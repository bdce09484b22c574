// Stand-in for the vendor's object layer (DevExpress.Xpo.Metadata): class and member metadata read
// from the mapping attributes, and the dictionary that holds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.Xpo.Metadata
{
    public abstract class XPDictionary
    {
        readonly Dictionary<Type, XPClassInfo> classes = new Dictionary<Type, XPClassInfo>();
        readonly object sync = new object();

        public CustomFunctionCollection CustomFunctionOperators { get; } = new CustomFunctionCollection();

        public ICollection Classes { get { lock (sync) return classes.Values.ToList(); } }

        public XPClassInfo GetClassInfo(Type classType) => QueryClassInfo(classType) ?? throw new ArgumentException("Not a class: " + classType);

        public XPClassInfo GetClassInfo(object theObject) => GetClassInfo(theObject.GetType());

        public XPClassInfo QueryClassInfo(string assemblyName, string className)
        {
            lock (sync)
            {
                // Known classes match here by full or short name, whatever assembly is asked for;
                // XPO looks the class up by its full name in that assembly.
                XPClassInfo known = classes.Values.FirstOrDefault(c => c.FullName == className || c.ClassType.Name == className);
                if (known != null) return known;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!string.IsNullOrEmpty(assemblyName) && a.GetName().Name != assemblyName) continue;
                Type t = null;
                try { t = a.GetType(className, false); } catch (Exception) { }
                if (t != null) return GetClassInfo(t);
            }
            return null;
        }

        /// <summary>A class by its full or short name, among the known and loaded classes.</summary>
        internal XPClassInfo FindClassByName(string name)
        {
            XPClassInfo found = QueryClassInfo(null, name);
            if (found != null) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                Type t = types.FirstOrDefault(x => x.Name == name && typeof(IXPSimpleObject).IsAssignableFrom(x));
                if (t != null) return GetClassInfo(t);
            }
            return null;
        }

        /// <summary>
        /// Any non-null type gets metadata here and is cached, persistent or not; XPO's
        /// QueryClassInfo gives null for a type that is not a persistent class.
        /// </summary>
        public XPClassInfo QueryClassInfo(Type classType)
        {
            if (classType == null) return null;
            lock (sync)
            {
                if (classes.TryGetValue(classType, out XPClassInfo info)) return info;
                info = new XPClassInfo(this, classType);
                classes[classType] = info;
                return info;
            }
        }
    }

    public class ReflectionDictionary : XPDictionary { }

    /// <summary>Metadata of one class: its table, key, members and inheritance.</summary>
    public class XPClassInfo
    {
        static readonly Type[] vendorBases = { typeof(XPBaseObject), typeof(PersistentBase), typeof(XPCustomObject), typeof(XPLiteObject), typeof(object), typeof(MarshalByRefObject) };

        List<XPMemberInfo> ownMembers;
        List<XPMemberInfo> allMembers;
        Dictionary<string, XPMemberInfo> byName;
        readonly object sync = new object();

        internal XPClassInfo(XPDictionary dictionary, Type classType)
        {
            Dictionary = dictionary;
            ClassType = classType;
        }

        public XPDictionary Dictionary { get; }
        public Type ClassType { get; }
        public string FullName => ClassType.FullName;
        public string AssemblyName => ClassType.Assembly.GetName().Name;
        public override string ToString() => FullName;

        public XPClassInfo BaseClass
        {
            get
            {
                Type b = ClassType.BaseType;
                // Chains stop below XPO's own base classes here, which give null; XPO also keeps
                // class metadata for its own base classes, so its chains include them.
                return b == null || Array.IndexOf(vendorBases, b) >= 0 ? null : Dictionary.GetClassInfo(b);
            }
        }

        bool IsVendorBase => Array.IndexOf(vendorBases, ClassType) >= 0;

        /// <summary>True for classes whose objects are stored: a persistent-object class that has a table somewhere in its chain.</summary>
        public bool IsPersistent => isPersistent ?? (isPersistent = typeof(IXPSimpleObject).IsAssignableFrom(ClassType) && !ClassType.IsInterface && Table != null).Value;
        bool? isPersistent;

        public bool IsAbstract => ClassType.IsAbstract;

        /// <summary>The table that this class's own members are stored in, or null.</summary>
        internal string OwnStorageTable
        {
            get
            {
                if (IsVendorBase || !typeof(IXPSimpleObject).IsAssignableFrom(ClassType)) return null;
                if (HasOwn<NonPersistentAttribute>()) return null;
                var map = ClassType.GetCustomAttribute<MapInheritanceAttribute>(false);
                if (map != null && map.MapType == MapInheritanceType.ParentTable)
                {
                    for (XPClassInfo b = BaseClass; b != null; b = b.BaseClass)
                        if (b.OwnStorageTable != null) return b.OwnStorageTable;
                }
                var persistent = ClassType.GetCustomAttribute<PersistentAttribute>(false);
                return persistent?.MapTo ?? ClassType.Name;
            }
        }

        bool HasOwn<T>() where T : Attribute => ClassType.GetCustomAttributes(typeof(T), false).Length > 0;

        /// <summary>The chain of classes from the topmost own base down to this one.</summary>
        internal IEnumerable<XPClassInfo> Chain()
        {
            var list = new List<XPClassInfo>();
            for (XPClassInfo c = this; c != null; c = c.BaseClass) list.Add(c);
            list.Reverse();
            return list;
        }

        /// <summary>The table for each member of this class: a member declared in a class without a table goes to the first table below it.</summary>
        internal Dictionary<XPMemberInfo, string> StorageMap
        {
            get
            {
                if (storageMap != null) return storageMap;
                var map = new Dictionary<XPMemberInfo, string>();
                var pending = new List<XPMemberInfo>();
                foreach (XPClassInfo c in Chain())
                {
                    pending.AddRange(c.OwnMembers.Where(m => m.IsPersistent));
                    string table = c.OwnStorageTable;
                    if (table == null) continue;
                    foreach (XPMemberInfo m in pending) map[m] = table;
                    pending.Clear();
                }
                return storageMap = map;
            }
        }
        Dictionary<XPMemberInfo, string> storageMap;

        /// <summary>The tables of this class, topmost first; the first holds every object of the class and its subclasses.</summary>
        internal List<string> Tables => tables ?? (tables = Chain().Select(c => c.OwnStorageTable).Where(t => t != null).Distinct().ToList());
        List<string> tables;

        /// <summary>The table of this class's own members (its parent's for ParentTable mapping), or null.</summary>
        public string TableName => OwnStorageTable ?? Tables.LastOrDefault();

        /// <summary>The table an object of this class is found in (the topmost one), or null.</summary>
        internal string Table => Tables.FirstOrDefault();

        public XPMemberInfo KeyProperty => Members.FirstOrDefault(m => m.IsKey);

        public bool IsAssignableTo(XPClassInfo other) => other != null && other.ClassType.IsAssignableFrom(ClassType);

        /// <summary>The members that this class itself declares.</summary>
        public List<XPMemberInfo> OwnMembers
        {
            get
            {
                if (ownMembers != null) return ownMembers;
                lock (sync)
                {
                    if (ownMembers != null) return ownMembers;
                    var list = new List<XPMemberInfo>();
                    if (!IsVendorBase)
                    {
                        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                        foreach (PropertyInfo p in ClassType.GetProperties(flags))
                        {
                            if (p.Name.Contains(".") || p.GetIndexParameters().Length > 0) continue;
                            MethodInfo getter = p.GetGetMethod(true);
                            if (getter == null) continue;
                            bool isPublic = getter.IsPublic;
                            if (!isPublic && !p.IsDefined(typeof(PersistentAttribute), true) && !p.IsDefined(typeof(PersistentAliasAttribute), true)) continue;
                            if (getter.GetBaseDefinition().DeclaringType != ClassType && getter.GetBaseDefinition() != getter) continue;
                            list.Add(new XPMemberInfo(this, p));
                        }
                        // Only fields marked Persistent or PersistentAlias become members here;
                        // XPO also maps public fields that carry no attribute.
                        foreach (FieldInfo f in ClassType.GetFields(flags))
                            if (f.IsDefined(typeof(PersistentAttribute), false) || f.IsDefined(typeof(PersistentAliasAttribute), false))
                                list.Add(new XPMemberInfo(this, f));
                    }
                    ownMembers = list;
                }
                return ownMembers;
            }
        }

        /// <summary>Every member of the class, its own and its bases'.</summary>
        public ICollection<XPMemberInfo> Members
        {
            get
            {
                if (allMembers != null) return allMembers;
                var list = new List<XPMemberInfo>();
                var seen = new HashSet<string>();
                for (XPClassInfo c = this; c != null; c = c.BaseClass)
                    foreach (XPMemberInfo m in c.OwnMembers)
                        if (seen.Add(m.Name)) list.Add(m);
                allMembers = list;
                return list;
            }
        }

        public IEnumerable<XPMemberInfo> PersistentProperties => Members.Where(m => m.IsPersistent);

        public XPMemberInfo FindMember(string memberName)
        {
            if (string.IsNullOrEmpty(memberName)) return null;
            if (byName == null)
            {
                var d = new Dictionary<string, XPMemberInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (XPMemberInfo m in Members) if (!d.ContainsKey(m.Name)) d[m.Name] = m;
                byName = d;
            }
            if (byName.TryGetValue(memberName, out XPMemberInfo found)) return found;
            int dot = memberName.IndexOf('.');
            if (dot > 0)
            {
                XPMemberInfo first = FindMember(memberName.Substring(0, dot));
                XPClassInfo next = first?.ReferenceType ?? (first != null ? Dictionary.QueryClassInfo(first.MemberType) : null);
                return next?.FindMember(memberName.Substring(dot + 1));
            }
            return null;
        }

        public XPMemberInfo GetMember(string memberName) =>
            FindMember(memberName) ?? throw new DevExpress.Xpo.DB.Exceptions.PropertyMissingException(FullName, memberName);

        public Attribute FindAttributeInfo(Type attributeType) => ClassType.GetCustomAttributes(attributeType, true).Cast<Attribute>().FirstOrDefault();

        public object CreateNewObject(Session session) => Activator.CreateInstance(ClassType, session);

        public EvaluatorContextDescriptor GetEvaluatorContextDescriptor() => DevExpress.Xpo.Helpers.XpoEvaluatorContextDescriptor.Instance;
    }
}

namespace DevExpress.Xpo.DB.Exceptions
{
    public class PropertyMissingException : Exception
    {
        public PropertyMissingException(string objectType, string propertyName)
            : base("The '" + propertyName + "' property of the '" + objectType + "' class is missing.") { }
    }
}
