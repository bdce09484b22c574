// Stand-in for the vendor's business-object attributes (DevExpress.Persistent.Base): plain
// attributes that hold what the views read (visibility, editors, navigation, lookups).
using System;

namespace DevExpress.Persistent.Base
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInListViewAttribute : Attribute
    {
        public VisibleInListViewAttribute(bool value) { Value = value; }
        public bool Value { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInDetailViewAttribute : Attribute
    {
        public VisibleInDetailViewAttribute(bool value) { Value = value; }
        public bool Value { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInLookupListViewAttribute : Attribute
    {
        public VisibleInLookupListViewAttribute(bool value) { Value = value; }
        public bool Value { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInReportsAttribute : Attribute
    {
        public VisibleInReportsAttribute() : this(true) { }
        public VisibleInReportsAttribute(bool value) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>A change of the member is posted to the object at once (dependent items refresh).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ImmediatePostDataAttribute : Attribute
    {
        public ImmediatePostDataAttribute() : this(true) { }
        public ImmediatePostDataAttribute(bool value) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>The navigation group that shows the class.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NavigationItemAttribute : Attribute
    {
        public NavigationItemAttribute(string groupName) { GroupName = groupName; }
        public string GroupName { get; }
    }

    /// <summary>The class is shown in navigation and can be created and reported on.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class DefaultClassOptionsAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Enum | AttributeTargets.Field, Inherited = true)]
    public class ImageNameAttribute : Attribute
    {
        public ImageNameAttribute(string imageName) { ImageName = imageName; }
        public string ImageName { get; }
    }

    /// <summary>The property editor (by alias) that shows the member.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, Inherited = true)]
    public class EditorAliasAttribute : Attribute
    {
        public EditorAliasAttribute(string alias) { Alias = alias; }
        public string Alias { get; }
    }

    /// <summary>Names of the built-in property editors.</summary>
    public static class EditorAliases
    {
        /// <summary>
        /// Only four alias names are defined in this stub; the vendor's EditorAliases class
        /// declares many more editor names, so code that uses any other alias does not compile
        /// against this stub.
        /// </summary>
        public const string DetailPropertyEditor = "DetailPropertyEditor";
        public const string DropDownPropertyEditor = "DropDownPropertyEditor";
        public const string MemoPropertyEditor = "MemoPropertyEditor";
        public const string PercentagePropertyEditor = "PercentagePropertyEditor";
    }

    [AttributeUsage(AttributeTargets.All, Inherited = true)]
    public class ToolTipAttribute : Attribute
    {
        public ToolTipAttribute(string toolTip) { ToolTip = toolTip; }
        public string ToolTip { get; }
    }

    /// <summary>Criteria that filters the lookup of a reference member.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DataSourceCriteriaAttribute : Attribute
    {
        public DataSourceCriteriaAttribute(string dataSourceCriteria) { DataSourceCriteria = dataSourceCriteria; }
        public string DataSourceCriteria { get; }
    }

    /// <summary>The member whose value is the criteria that filters the lookup.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DataSourceCriteriaPropertyAttribute : Attribute
    {
        public DataSourceCriteriaPropertyAttribute(string dataSourceCriteriaProperty) { DataSourceCriteriaProperty = dataSourceCriteriaProperty; }
        public string DataSourceCriteriaProperty { get; }
    }

    /// <summary>The collection member whose items fill the lookup.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DataSourcePropertyAttribute : Attribute
    {
        public DataSourcePropertyAttribute(string dataSourceProperty) { DataSourceProperty = dataSourceProperty; }
        public string DataSourceProperty { get; }
    }

    /// <summary>The member that identifies an object of the class to a user (its code), as lookups and imports match it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class FriendlyKeyPropertyAttribute : Attribute
    {
        public FriendlyKeyPropertyAttribute(string memberName) { MemberName = memberName; }
        public string MemberName { get; }
    }

    /// <summary>Whether the list views of the class fit their columns to the view's width.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AutoWidthAttribute : Attribute
    {
        public AutoWidthAttribute(bool autoWidth) { AutoWidth = autoWidth; }
        public bool AutoWidth { get; }
    }

    /// <summary>The member is not copied when an object is cloned.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class NonCloneableAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class CreatableItemAttribute : Attribute
    {
        public CreatableItemAttribute(bool isCreatableItem) { IsCreatableItem = isCreatableItem; }
        public bool IsCreatableItem { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class CaptionsForBoolValuesAttribute : Attribute
    {
        public CaptionsForBoolValuesAttribute(string trueCaption, string falseCaption)
        {
            TrueCaption = trueCaption;
            FalseCaption = falseCaption;
        }
        public string TrueCaption { get; }
        public string FalseCaption { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ImagesForBoolValuesAttribute : Attribute
    {
        public ImagesForBoolValuesAttribute(string imageForTrue, string imageForFalse)
        {
            ImageForTrue = imageForTrue;
            ImageForFalse = imageForFalse;
        }
        public string ImageForTrue { get; }
        public string ImageForFalse { get; }
    }

    /// <summary>
    /// This stub has no InDetailView value, unlike the vendor's ExpandObjectMembers enum, which can
    /// also limit expansion to detail views.
    /// </summary>
    public enum ExpandObjectMembers { Never, Always, InListView }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ExpandObjectMembersAttribute : Attribute
    {
        public ExpandObjectMembersAttribute(ExpandObjectMembers expandingMode) { ExpandingMode = expandingMode; }
        public ExpandObjectMembers ExpandingMode { get; }
    }

    public enum LookupEditorMode { Auto, AllItems, Search }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, Inherited = true)]
    public class LookupEditorModeAttribute : Attribute
    {
        public LookupEditorModeAttribute(LookupEditorMode mode) { Mode = mode; }
        public LookupEditorMode Mode { get; }
    }

    public enum ImageEditorMode { PictureEdit, DropDownPictureEdit }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ImageEditorAttribute : Attribute
    {
        public ImageEditorMode ListViewImageEditorMode { get; set; }
        public ImageEditorMode DetailViewImageEditorMode { get; set; }
        public int DetailViewImageEditorFixedHeight { get; set; }
        public int DetailViewImageEditorFixedWidth { get; set; }
    }

    /// <summary>The member of the class that holds its file data.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class FileAttachmentAttribute : Attribute
    {
        public FileAttachmentAttribute(string fileDataPropertyName) { FileDataPropertyName = fileDataPropertyName; }
        public string FileDataPropertyName { get; }
    }
}

namespace DevExpress.Persistent.Base
{
    /// <summary>A file type that the file dialog of a file data member offers.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class FileTypeFilterAttribute : Attribute
    {
        public FileTypeFilterAttribute(string filterID, int index, params string[] extensions) : this(filterID, filterID, index, extensions) { }
        public FileTypeFilterAttribute(string filterID, string filterCaption, int index, params string[] extensions)
        {
            FilterID = filterID;
            FilterCaption = filterCaption;
            Index = index;
            Extensions = extensions;
        }
        public string FilterID { get; }
        public string FilterCaption { get; }
        public int Index { get; }
        public string[] Extensions { get; }
    }
}
