// Stand-in for the vendor's object layer (DevExpress.Xpo.Metadata): a member of a persistent class,
// its mapping (column, key, reference, association, alias, converter) and value access.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpo.Metadata
{
    public class XPMemberInfo
    {
        readonly PropertyInfo property;
        readonly FieldInfo fieldInfo;
        XPMemberInfo associated;
        bool associatedResolved;

        internal XPMemberInfo(XPClassInfo owner, PropertyInfo property) { Owner = owner; this.property = property; }
        internal XPMemberInfo(XPClassInfo owner, FieldInfo fieldInfo) { Owner = owner; this.fieldInfo = fieldInfo; }

        public XPClassInfo Owner { get; }
        public string Name => property?.Name ?? fieldInfo.Name;
        public Type MemberType => property?.PropertyType ?? fieldInfo.FieldType;
        MemberInfo Info => (MemberInfo)property ?? fieldInfo;
        public override string ToString() => Name;

        public bool IsPublic => property != null ? property.GetGetMethod() != null : fieldInfo.IsPublic;
        public bool IsReadOnly => property != null ? property.GetSetMethod(true) == null : fieldInfo.IsInitOnly;

        readonly Dictionary<Type, Attribute> attributes = new Dictionary<Type, Attribute>();

        public T Attr<T>() where T : Attribute => (T)FindAttributeInfo(typeof(T));
        public bool HasAttribute(Type attributeType) => FindAttributeInfo(attributeType) != null;
        public Attribute FindAttributeInfo(Type attributeType)
        {
            lock (attributes)
            {
                if (!attributes.TryGetValue(attributeType, out Attribute found))
                    attributes[attributeType] = found = Attribute.GetCustomAttributes(Info, attributeType, true).FirstOrDefault();
                return found;
            }
        }

        public bool IsKey => HasAttribute(typeof(KeyAttribute));
        public bool IsAutoGenerate => Attr<KeyAttribute>()?.AutoGenerate == true;
        public bool IsAliased => HasAttribute(typeof(PersistentAliasAttribute));
        public string AliasExpression => Attr<PersistentAliasAttribute>()?.AliasExpression;
        public bool IsDelayed => HasAttribute(typeof(DelayedAttribute));
        public bool IsAggregated => HasAttribute(typeof(AggregatedAttribute));

        public ValueConverter Converter
        {
            get
            {
                var attr = Attr<ValueConverterAttribute>();
                return attr == null ? null : (converter ?? (converter = attr.Converter));
            }
        }
        ValueConverter converter;

        public bool IsCollection => typeof(XPBaseCollection).IsAssignableFrom(MemberType);

        /// <summary>True for a collection of an association (one side of one-to-many or many-to-many).</summary>
        public bool IsAssociationList => HasAttribute(typeof(AssociationAttribute)) && (IsCollection || (typeof(IEnumerable).IsAssignableFrom(MemberType) && MemberType != typeof(string)));

        public bool IsAssociation => HasAttribute(typeof(AssociationAttribute));

        /// <summary>The class a reference member points at.</summary>
        public XPClassInfo ReferenceType
        {
            get
            {
                if (!referenceResolved)
                {
                    if (typeof(IXPSimpleObject).IsAssignableFrom(MemberType) && !MemberType.IsInterface) referenceType = Owner.Dictionary.GetClassInfo(MemberType);
                    referenceResolved = true;
                }
                return referenceType;
            }
        }
        XPClassInfo referenceType;
        bool referenceResolved;

        public bool IsManyToMany => IsAssociationList && GetAssociatedMember()?.IsAssociationList == true;

        public XPClassInfo CollectionElementType
        {
            get
            {
                Type t = MemberType;
                while (t != null && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(XPCollection<>))) t = t.BaseType;
                if (t != null) return Owner.Dictionary.GetClassInfo(t.GetGenericArguments()[0]);
                Type assocType = Attr<AssociationAttribute>()?.ElementType;
                return assocType != null ? Owner.Dictionary.GetClassInfo(assocType) : null;
            }
        }

        /// <summary>Stored members: [Persistent] ones, and public read-write properties of a type the store keeps
        /// (simple values, references to persistent classes, or values with a converter).</summary>
        public bool IsPersistent => isPersistent ?? (isPersistent = ComputeIsPersistent()).Value;
        bool? isPersistent;

        bool ComputeIsPersistent()
        {
            if (HasAttribute(typeof(NonPersistentAttribute)) || IsAliased || IsCollection) return false;
            // A field is stored here only with [Persistent]; XPO stores public fields by default.
            if (fieldInfo != null) return fieldInfo.IsDefined(typeof(PersistentAttribute), false);
            if (IsAssociationList) return false;
            if (property.IsDefined(typeof(PersistentAttribute), true)) return true;
            if (property.GetSetMethod() == null || property.GetGetMethod() == null) return false;
            // Public read-write properties of other types are not stored here; XPO stores public
            // read-write properties by default unless they are marked NonPersistent.
            return IsStorableType(MemberType) || ReferenceType?.IsPersistent == true || HasAttribute(typeof(ValueConverterAttribute));
        }

        static bool IsStorableType(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid)
                || t == typeof(TimeSpan) || t == typeof(byte[]) || t == typeof(DateTimeOffset) || typeof(System.Drawing.Image).IsAssignableFrom(t);
        }

        /// <summary>The column name: Persistent("…") or the member name.</summary>
        public string MappingField
        {
            get
            {
                string mapTo = Attr<PersistentAttribute>()?.MapTo;
                return string.IsNullOrEmpty(mapTo) ? Name : mapTo;
            }
        }

        /// <summary>The member on the other side of this member's association.</summary>
        public XPMemberInfo GetAssociatedMember()
        {
            if (associatedResolved) return associated;
            var attr = Attr<AssociationAttribute>();
            if (attr != null)
            {
                XPClassInfo other = IsAssociationList ? CollectionElementType : ReferenceType;
                if (other != null)
                {
                    var candidates = other.Members.Where(m => m != this && m.IsAssociation).ToList();
                    XPMemberInfo match = null;
                    if (!string.IsNullOrEmpty(attr.Name))
                        match = candidates.FirstOrDefault(m => m.Attr<AssociationAttribute>().Name == attr.Name);
                    if (match == null)
                        match = candidates.FirstOrDefault(m => string.IsNullOrEmpty(m.Attr<AssociationAttribute>().Name) || string.IsNullOrEmpty(attr.Name)
                            ? Pairs(m) : false);
                    associated = match;
                }
            }
            associatedResolved = true;
            return associated;
        }

        /// <summary>Unnamed associations pair a reference with a collection of its class by type.</summary>
        bool Pairs(XPMemberInfo other)
        {
            if (IsAssociationList)
                return other.ReferenceType != null && other.MemberType.IsAssignableFrom(Owner.ClassType);
            return other.IsAssociationList && other.CollectionElementType != null && other.CollectionElementType.ClassType.IsAssignableFrom(Owner.ClassType);
        }

        public object GetValue(object theObject)
        {
            if (theObject == null) return null;
            if (theObject is PersistentBase pb && pb.awaitingAfterConstruction) pb.EnsureConstructed();
            return property != null ? property.GetValue(theObject, null) : fieldInfo.GetValue(theObject);
        }

        public void SetValue(object theObject, object newValue)
        {
            if (property != null)
            {
                MethodInfo setter = property.GetSetMethod(true);
                if (setter == null) return;
                setter.Invoke(theObject, new[] { ValueConvert.To(newValue, property.PropertyType) });
            }
            else fieldInfo.SetValue(theObject, ValueConvert.To(newValue, fieldInfo.FieldType));
        }

        /// <summary>True when the object's value differs from what its session loaded or last saved.</summary>
        public bool GetModified(object theObject) =>
            theObject is PersistentBase pb && pb.Session != null && pb.Session.IsMemberModified(pb, this);

        public string DisplayName => Attr<DisplayNameAttribute>()?.DisplayName ?? Name;
    }

    /// <summary>Turns a stored value into the member's type.</summary>
    internal static class ValueConvert
    {
        public static object To(object value, Type type)
        {
            if (value == null || value is DBNull) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return value is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), System.Globalization.CultureInfo.InvariantCulture));
            if (target == typeof(Guid)) return value is string gs ? Guid.Parse(gs) : value is byte[] gb ? new Guid(gb) : value;
            if (target == typeof(TimeSpan) && value is long ticks) return new TimeSpan(ticks);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }
    }

    /// <summary>Turns a member's value into the form it is stored in and back.</summary>
    public abstract class ValueConverter
    {
        public abstract Type StorageType { get; }
        public abstract object ConvertToStorageType(object value);
        public abstract object ConvertFromStorageType(object value);
    }

    /// <summary>Stores an image as its bytes (PNG).</summary>
    public class ImageValueConverter : ValueConverter
    {
        public override Type StorageType => typeof(byte[]);

        public override object ConvertToStorageType(object value)
        {
            if (!(value is System.Drawing.Image image)) return value;
            using (var ms = new System.IO.MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public override object ConvertFromStorageType(object value)
        {
            if (!(value is byte[] bytes) || bytes.Length == 0) return null;
            return System.Drawing.Image.FromStream(new System.IO.MemoryStream(bytes));
        }
    }
}
