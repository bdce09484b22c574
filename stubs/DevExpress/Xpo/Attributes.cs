// Stand-in for the vendor's object layer (DevExpress.Xpo): the mapping attributes that persistent
// classes and members carry; the metadata (XPClassInfo) reads them.
using System;

namespace DevExpress.Xpo
{
    /// <summary>Maps a class to a table or a member to a column by name; on a field or read-only
    /// property it makes the member persistent.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class PersistentAttribute : Attribute
    {
        public PersistentAttribute() { }
        public PersistentAttribute(string mapTo) { MapTo = mapTo; }
        public string MapTo { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
    public sealed class NonPersistentAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class SizeAttribute : Attribute
    {
        public const int Unlimited = -1;
        public const int DefaultStringMappingFieldSize = 100;
        public SizeAttribute(int size) { Size = size; }
        public int Size { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class KeyAttribute : Attribute
    {
        public KeyAttribute() { }
        public KeyAttribute(bool autoGenerate) { AutoGenerate = autoGenerate; }
        public bool AutoGenerate { get; set; }
    }

    /// <summary>Pairs a reference with the collection on its other side (by name, or by the
    /// element/reference type when no name is given).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AssociationAttribute : Attribute
    {
        public AssociationAttribute() { }
        public AssociationAttribute(string name) { Name = name; }
        public AssociationAttribute(Type elementType) { ElementType = elementType; }
        public AssociationAttribute(string name, Type elementType) { Name = name; ElementType = elementType; }
        public string Name { get; }
        public Type ElementType { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AggregatedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class IndexedAttribute : Attribute
    {
        public IndexedAttribute() { }
        /// <summary>
        /// This stub keeps the string as a single field name, whereas XPO reads it as a
        /// semicolon-separated list of additional fields.
        /// </summary>
        public IndexedAttribute(string additionalField) { AdditionalFields = new[] { additionalField }; }
        public IndexedAttribute(params string[] additionalFields) { AdditionalFields = additionalFields; }
        public string[] AdditionalFields { get; }
        public string Name { get; set; }
        public bool Unique { get; set; }
    }

    /// <summary>The member's value is the criteria expression evaluated on the object.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class PersistentAliasAttribute : Attribute
    {
        public PersistentAliasAttribute(string aliasExpression) { AliasExpression = aliasExpression; }
        public string AliasExpression { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class DelayedAttribute : Attribute
    {
        public DelayedAttribute() { }
        public DelayedAttribute(bool updateModifiedOnly) { UpdateModifiedOnly = updateModifiedOnly; }
        public DelayedAttribute(string fieldName) { FieldName = fieldName; }
        public bool UpdateModifiedOnly { get; }
        public string FieldName { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class DbTypeAttribute : Attribute
    {
        public DbTypeAttribute(string dbColumnTypeName) { DbColumnTypeName = dbColumnTypeName; }
        public string DbColumnTypeName { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ValueConverterAttribute : Attribute
    {
        public ValueConverterAttribute(Type converterType) { ConverterType = converterType; }
        public Type ConverterType { get; }
        public Metadata.ValueConverter Converter => (Metadata.ValueConverter)Activator.CreateInstance(ConverterType);
    }

    public enum MapInheritanceType { ParentTable, OwnTable }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MapInheritanceAttribute : Attribute
    {
        public MapInheritanceAttribute(MapInheritanceType mapType) { MapType = mapType; }
        public MapInheritanceType MapType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OptimisticLockingAttribute : Attribute
    {
        public OptimisticLockingAttribute(bool enabled) { Enabled = enabled; }
        public bool Enabled { get; }
    }

    public enum OptimisticLockingReadMergeBehavior { Default, Ignore, Merge }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class MergeCollisionBehaviorAttribute : Attribute
    {
        public MergeCollisionBehaviorAttribute(OptimisticLockingReadMergeBehavior behavior) { Behavior = behavior; }
        public OptimisticLockingReadMergeBehavior Behavior { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DeferredDeletionAttribute : Attribute
    {
        public DeferredDeletionAttribute(bool enabled) { Enabled = enabled; }
        public bool Enabled { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class NoForeignKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class CustomAttribute : Attribute
    {
        public CustomAttribute(string name, string value) { Name = name; Value = value; }
        public string Name { get; }
        public string Value { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class MemberDesignTimeVisibilityAttribute : Attribute
    {
        public MemberDesignTimeVisibilityAttribute(bool isVisible) { IsVisible = isVisible; }
        public bool IsVisible { get; }
    }
}
