// Stand-in for the vendor's application framework (DevExpress.ExpressApp.DC): the type and member
// information that views, controllers and calculators read, taken from reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DevExpress.ExpressApp.DC
{
    /// <summary>Information with attributes: those of the type or member, plus added ones, less removed ones.</summary>
    public abstract class BaseInfo
    {
        readonly List<Attribute> attributes;

        protected BaseInfo(IEnumerable<Attribute> declared) { attributes = declared.ToList(); }

        public IEnumerable<Attribute> Attributes => attributes;

        public void AddAttribute(Attribute attribute) { attributes.Add(attribute); }

        public void RemoveAttribute(Attribute attribute) { attributes.Remove(attribute); }

        public T FindAttribute<T>() where T : Attribute => attributes.OfType<T>().FirstOrDefault();

        public Attribute FindAttributeInfo(Type attributeType) => attributes.FirstOrDefault(attributeType.IsInstanceOfType);
    }

    public interface ITypeInfo
    {
        Type Type { get; }
        string Name { get; }
        string FullName { get; }
        bool IsPersistent { get; }
        IEnumerable<IMemberInfo> Members { get; }
        IMemberInfo KeyMember { get; }
        IMemberInfo DefaultMember { get; }
        IMemberInfo FindMember(string name);
        T FindAttribute<T>() where T : Attribute;
        void AddAttribute(Attribute attribute);
        void RemoveAttribute(Attribute attribute);
    }

    public interface IMemberInfo
    {
        string Name { get; }
        string BindingName { get; }
        string DisplayName { get; }
        Type MemberType { get; }
        ITypeInfo Owner { get; }
        ITypeInfo MemberTypeInfo { get; }
        bool IsPersistent { get; }
        bool IsPublic { get; }
        bool IsVisible { get; }
        bool IsReadOnly { get; }
        bool IsKey { get; }
        bool IsList { get; }
        bool IsAssociation { get; }
        bool IsAggregated { get; }
        Type ListElementType { get; }
        IMemberInfo AssociatedMemberInfo { get; }
        object GetValue(object obj);
        void SetValue(object obj, object value);
        T FindAttribute<T>() where T : Attribute;
        void AddAttribute(Attribute attribute);
        void RemoveAttribute(Attribute attribute);
        IEnumerable<Attribute> Attributes { get; }
    }

    /// <summary>A type's information: its public properties (a dotted path finds a member of a member).</summary>
    public class TypeInfo : BaseInfo, ITypeInfo
    {
        List<IMemberInfo> members;

        internal TypeInfo(Type type) : base(type.GetCustomAttributes(true).OfType<Attribute>()) { Type = type; }

        public Type Type { get; }
        public string Name => Type.Name;
        public string FullName => Type.FullName;

        /// <summary>A class of the object layer (derived from its persistent base) not marked non-persistent.</summary>
        public bool IsPersistent
        {
            get
            {
                // Only XPO classes count as persistent here, and they are found by the names of
                // their base types. XAF also treats Entity Framework Core entity types as
                // persistent.
                if (!Type.IsClass || Attributes.Any(a => a.GetType().Name == "NonPersistentAttribute")) return false;
                for (Type t = Type; t != null; t = t.BaseType)
                    if (t.FullName == "DevExpress.Xpo.PersistentBase" || t.FullName == "DevExpress.Xpo.XPBaseObject") return true;
                return false;
            }
        }

        public IEnumerable<IMemberInfo> Members
        {
            get
            {
                if (members == null)
                    members = Type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.GetIndexParameters().Length == 0)
                        .GroupBy(p => p.Name).Select(g => g.OrderBy(p => Depth(p.DeclaringType)).Last())
                        .Select(p => (IMemberInfo)new XafMemberInfo(this, p)).ToList();
                return members;
            }
        }

        static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        public IMemberInfo KeyMember => Members.FirstOrDefault(m => m.IsKey);

        /// <summary>The member that shows an object to a user: the class's XafDefaultProperty or DefaultProperty, else its friendly key, else the first member its look-up list shows.</summary>
        public IMemberInfo DefaultMember =>
            FindMember(FindAttribute<XafDefaultPropertyAttribute>()?.Name ?? FindAttribute<DefaultPropertyAttribute>()?.Name ?? FindAttribute<DevExpress.Persistent.Base.FriendlyKeyPropertyAttribute>()?.MemberName)
            ?? Members.FirstOrDefault(m => m.Attributes.Any(a => a.GetType().Name == "VisibleInLookupListViewAttribute" && Equals(a.GetType().GetProperty("Value")?.GetValue(a), true)));

        public IMemberInfo FindMember(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            int dot = name.IndexOf('.');
            if (dot < 0) return Members.FirstOrDefault(m => m.Name == name);
            IMemberInfo first = FindMember(name.Substring(0, dot));
            return first == null ? null : new PathMemberInfo(this, name, first, first.MemberTypeInfo.FindMember(name.Substring(dot + 1)));
        }

        public override string ToString() => FullName;
    }

    /// <summary>A public property of a type.</summary>
    public class XafMemberInfo : BaseInfo, IMemberInfo
    {
        readonly PropertyInfo property;

        internal XafMemberInfo(ITypeInfo owner, PropertyInfo property) : base(property.GetCustomAttributes(true).OfType<Attribute>())
        {
            Owner = owner;
            this.property = property;
        }

        public string Name => property.Name;
        public string BindingName => Name;
        public string DisplayName =>
            (string)Find("XafDisplayNameAttribute", "DisplayName") ?? (string)Find("DisplayNameAttribute", "DisplayName") ?? CaptionFromName(Name);
        public Type MemberType => property.PropertyType;
        public ITypeInfo Owner { get; }
        public ITypeInfo MemberTypeInfo => XafTypesInfo.Instance.FindTypeInfo(MemberType);
        public bool IsPublic => property.GetGetMethod() != null;
        public bool IsVisible => !(FindAttribute<BrowsableAttribute>()?.Browsable == false);
        public bool IsReadOnly => !property.CanWrite || property.GetSetMethod() == null || FindAttribute<ReadOnlyAttribute>()?.IsReadOnly == true;
        public bool IsKey => Attributes.Any(a => a.GetType().Name == "KeyAttribute");
        public bool IsList => ListElementType != null;
        public bool IsAssociation => Attributes.Any(a => a.GetType().Name == "AssociationAttribute");
        public bool IsAggregated => Attributes.Any(a => a.GetType().Name == "AggregatedAttribute");
        public bool IsPersistent =>
            Owner.IsPersistent && !IsList && property.CanWrite && !Attributes.Any(a => a.GetType().Name == "NonPersistentAttribute" || a.GetType().Name == "PersistentAliasAttribute")
            || Attributes.Any(a => a.GetType().Name == "PersistentAttribute");

        /// <summary>The element type of a collection member (not of a string or an array value).</summary>
        public Type ListElementType
        {
            get
            {
                if (MemberType == typeof(string) || MemberType.IsArray) return null;
                for (Type t = MemberType; t != null; t = t.BaseType)
                    if (t.IsGenericType && t.GetGenericArguments().Length == 1 && typeof(IEnumerable).IsAssignableFrom(t)) return t.GetGenericArguments()[0];
                Type list = MemberType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                return list?.GetGenericArguments()[0];
            }
        }

        /// <summary>The member on the other end of an association (same association name, or the reference back to the owner).</summary>
        public IMemberInfo AssociatedMemberInfo
        {
            get
            {
                Attribute association = Attributes.FirstOrDefault(a => a.GetType().Name == "AssociationAttribute");
                if (association == null) return null;
                string name = association.GetType().GetProperty("Name")?.GetValue(association) as string;
                Type other = ListElementType ?? MemberType;
                foreach (IMemberInfo member in XafTypesInfo.Instance.FindTypeInfo(other).Members)
                {
                    Attribute a = member.Attributes.FirstOrDefault(x => x.GetType().Name == "AssociationAttribute");
                    if (a == null || member == this) continue;
                    string otherName = a.GetType().GetProperty("Name")?.GetValue(a) as string;
                    Type back = member.ListElementType ?? member.MemberType;
                    if (!string.IsNullOrEmpty(name) && name == otherName || string.IsNullOrEmpty(name) && back.IsAssignableFrom(Owner.Type)) return member;
                }
                return null;
            }
        }

        public object GetValue(object obj) => obj == null ? null : property.GetValue(obj, null);
        public void SetValue(object obj, object value)
        {
            // A computed value (an evaluator's 0 for a decimal member) is taken in the member's type.
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value is IConvertible && !type.IsInstanceOfType(value) && !type.IsEnum && typeof(IConvertible).IsAssignableFrom(type))
                value = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            property.SetValue(obj, value, null);
        }

        object Find(string attributeName, string propertyName)
        {
            Attribute a = Attributes.FirstOrDefault(x => x.GetType().Name == attributeName);
            return a?.GetType().GetProperty(propertyName)?.GetValue(a);
        }

        internal static string CaptionFromName(string name)
        {
            var text = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) text.Append(' ');
                text.Append(name[i]);
            }
            return text.ToString();
        }

        public override string ToString() => Name;
    }

    /// <summary>A dotted member path ("Doc.Debtor"): reads through each step.</summary>
    class PathMemberInfo : BaseInfo, IMemberInfo
    {
        readonly IMemberInfo first, rest;

        internal PathMemberInfo(ITypeInfo owner, string name, IMemberInfo first, IMemberInfo rest) : base(rest?.Attributes ?? Enumerable.Empty<Attribute>())
        {
            Owner = owner; Name = name; this.first = first; this.rest = rest;
        }

        public string Name { get; }
        public string BindingName => Name;
        public string DisplayName => rest?.DisplayName;
        public Type MemberType => rest?.MemberType;
        public ITypeInfo Owner { get; }
        public ITypeInfo MemberTypeInfo => rest?.MemberTypeInfo;
        public bool IsPersistent => false;
        public bool IsPublic => true;
        public bool IsVisible => rest != null && rest.IsVisible;
        public bool IsReadOnly => true;
        public bool IsKey => false;
        public bool IsList => rest != null && rest.IsList;
        public bool IsAssociation => false;
        public bool IsAggregated => false;
        public Type ListElementType => rest?.ListElementType;
        public IMemberInfo AssociatedMemberInfo => null;
        public object GetValue(object obj) { object step = first.GetValue(obj); return step == null || rest == null ? null : rest.GetValue(step); }
        public void SetValue(object obj, object value) { object step = first.GetValue(obj); if (step != null) rest?.SetValue(step, value); }
    }
}
