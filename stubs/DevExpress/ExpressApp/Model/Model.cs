// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Model): the application
// model the callers read and set (classes, views, view items, list columns), built from the types.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.DC;

namespace DevExpress.ExpressApp.Model
{
    public interface IModelNode
    {
        string Id { get; }
        int? Index { get; set; }
    }

    public interface IModelToolTip
    {
        string ToolTip { get; set; }
    }

    public interface IModelClass : IModelNode
    {
        string Name { get; }
        string Caption { get; set; }
        string ImageName { get; set; }
        ITypeInfo TypeInfo { get; }
    }

    public interface IModelBOModel : IEnumerable<IModelClass>
    {
        IModelClass this[string fullName] { get; }
    }

    public interface IModelViewItem : IModelNode
    {
        string Caption { get; set; }
    }

    public interface IModelMemberViewItem : IModelViewItem, IModelToolTip
    {
        string PropertyName { get; }
        IMemberInfo MemberInfo { get; }
        string PropertyEditorType { get; set; }
        string DisplayFormat { get; set; }
        string EditMask { get; set; }
        bool AllowEdit { get; set; }
    }

    public interface IModelColumn : IModelMemberViewItem { }

    public interface IModelList<T> : IEnumerable<T> where T : IModelNode
    {
        T this[string id] { get; }
    }

    public interface IModelView : IModelNode
    {
        string Caption { get; set; }
        IModelClass ModelClass { get; }
        bool AllowEdit { get; set; }
        bool AllowNew { get; set; }
        bool AllowDelete { get; set; }
    }

    public interface IModelObjectView : IModelView { }

    public interface IModelDetailView : IModelObjectView
    {
        IModelList<IModelMemberViewItem> Items { get; }
    }

    public interface IModelListView : IModelObjectView
    {
        IModelList<IModelColumn> Columns { get; }
        string DetailViewId { get; set; }
    }

    public interface IModelViews : IEnumerable<IModelView>
    {
        IModelView this[string id] { get; }
    }

    public interface IModelApplication
    {
        string Title { get; set; }
        IModelBOModel BOModel { get; }
        IModelViews Views { get; }
    }

    /// <summary>A list of model nodes found by id.</summary>
    public class ModelList<T> : List<T>, IModelList<T> where T : IModelNode
    {
        public T this[string id] => this.FirstOrDefault(n => n.Id == id);
    }

    public class ModelClass : IModelClass
    {
        internal ModelClass(ITypeInfo typeInfo)
        {
            TypeInfo = typeInfo;
            Caption = ModelApplication.ClassCaption(typeInfo);
            ImageName = ModelApplication.AttributeValue(typeInfo.Type.GetCustomAttributes(true), "ImageNameAttribute", "ImageName") as string;
        }
        public string Id => TypeInfo.FullName;
        public int? Index { get; set; }
        public string Name => TypeInfo.FullName;
        public string Caption { get; set; }
        public string ImageName { get; set; }
        public ITypeInfo TypeInfo { get; }
    }

    /// <summary>A view item or list column for one member, with its ModelDefault settings applied.</summary>
    public class ModelMemberViewItem : IModelColumn
    {
        internal ModelMemberViewItem(IMemberInfo member, int index)
        {
            MemberInfo = member;
            Id = member.Name;
            Index = index;
            Caption = member.DisplayName;
            AllowEdit = !member.IsReadOnly;
            foreach (ModelDefaultAttribute setting in member.Attributes.OfType<ModelDefaultAttribute>()) Apply(setting);
            PropertyEditorType = ModelApplication.AttributeValue(member.Attributes, "EditorAliasAttribute", "Alias") as string;
            ToolTip = ModelApplication.AttributeValue(member.Attributes, "ToolTipAttribute", "ToolTip") as string;
        }

        void Apply(ModelDefaultAttribute setting)
        {
            switch (setting.PropertyName)
            {
                case "Caption": Caption = setting.PropertyValue; break;
                case "DisplayFormat": DisplayFormat = setting.PropertyValue; break;
                case "EditMask": EditMask = setting.PropertyValue; break;
                case "AllowEdit": AllowEdit = string.Equals(setting.PropertyValue, "true", StringComparison.OrdinalIgnoreCase); break;
                case "Index": if (int.TryParse(setting.PropertyValue, out int index)) Index = index; break;
            }
        }

        public string Id { get; }
        public int? Index { get; set; }
        public string Caption { get; set; }
        public string ToolTip { get; set; }
        public string PropertyName => MemberInfo.Name;
        public IMemberInfo MemberInfo { get; }
        public string PropertyEditorType { get; set; }
        public string DisplayFormat { get; set; }
        public string EditMask { get; set; }
        public bool AllowEdit { get; set; }
    }

    /// <summary>
    /// Every view here implements both IModelDetailView and IModelListView, so a test such as "is
    /// IModelListView" is true for a detail view too. In XAF the two are separate node types and
    /// such a test tells them apart; here only IsListView does.
    /// </summary>
    public class ModelObjectView : IModelDetailView, IModelListView
    {
        internal ModelObjectView(string id, IModelClass modelClass, bool listView)
        {
            Id = id;
            ModelClass = modelClass;
            Caption = modelClass.Caption;
            IsListView = listView;
            int index = 0;
            foreach (IMemberInfo member in modelClass.TypeInfo.Members.Where(m => m.IsPublic && m.IsVisible && ModelApplication.VisibleIn(m, listView)))
            {
                var item = new ModelMemberViewItem(member, index++);
                items.Add(item);
                columns.Add(item);
            }
            // A list view keeps the members hidden from it as columns out of sight (Index -1).
            if (listView)
                foreach (IMemberInfo member in modelClass.TypeInfo.Members.Where(m => m.IsPublic && m.IsVisible && !m.IsList && !ModelApplication.VisibleIn(m, true)))
                    columns.Add(new ModelMemberViewItem(member, -1));
            // Views here start with AllowEdit, AllowNew and AllowDelete all true, and only
            // class-level ModelDefault settings change them. DefaultListViewOptionsAttribute is
            // not read, whereas in XAF a list view is not editable inline unless that attribute or
            // the model turns AllowEdit on.
            AllowEdit = AllowNew = AllowDelete = true;
            foreach (ModelDefaultAttribute setting in modelClass.TypeInfo.Type.GetCustomAttributes(typeof(ModelDefaultAttribute), true))
            {
                bool value = string.Equals(setting.PropertyValue, "true", StringComparison.OrdinalIgnoreCase);
                switch (setting.PropertyName)
                {
                    case "AllowEdit": AllowEdit = value; break;
                    case "AllowNew": AllowNew = value; break;
                    case "AllowDelete": AllowDelete = value; break;
                }
            }
        }

        readonly ModelList<IModelMemberViewItem> items = new ModelList<IModelMemberViewItem>();
        readonly ModelList<IModelColumn> columns = new ModelList<IModelColumn>();

        public string Id { get; }
        public int? Index { get; set; }
        public bool IsListView { get; }
        public string Caption { get; set; }
        public IModelClass ModelClass { get; }
        public bool AllowEdit { get; set; }
        public bool AllowNew { get; set; }
        public bool AllowDelete { get; set; }
        public IModelList<IModelMemberViewItem> Items => items;
        public IModelList<IModelColumn> Columns => columns;
        public string DetailViewId { get; set; }
    }

    /// <summary>The model: a class node for each type asked for, a detail and a list view for each class.</summary>
    public class ModelApplication : IModelApplication, IModelBOModel, IModelViews
    {
        readonly Dictionary<string, ModelClass> classes = new Dictionary<string, ModelClass>();
        readonly Dictionary<string, ModelObjectView> views = new Dictionary<string, ModelObjectView>();

        public string Title { get; set; }
        public IModelBOModel BOModel => this;
        public IModelViews Views => this;

        public IModelClass this[Type type] => GetClass(XafTypesInfo.Instance.FindTypeInfo(type));

        IModelClass IModelBOModel.this[string fullName]
        {
            get
            {
                if (classes.TryGetValue(fullName, out ModelClass found)) return found;
                ITypeInfo typeInfo = XafTypesInfo.Instance.PersistentTypes.FirstOrDefault(t => t.FullName == fullName);
                return typeInfo == null ? null : GetClass(typeInfo);
            }
        }

        IModelView IModelViews.this[string id]
        {
            get
            {
                if (views.TryGetValue(id, out ModelObjectView view)) return view;
                foreach (ITypeInfo typeInfo in XafTypesInfo.Instance.PersistentTypes)
                    if (id == DetailViewId(typeInfo.Type) || id == ListViewId(typeInfo.Type) || id == LookupListViewId(typeInfo.Type))
                        return GetView(id, typeInfo.Type, id != DetailViewId(typeInfo.Type));
                return null;
            }
        }

        public IModelClass GetClass(ITypeInfo typeInfo)
        {
            if (!classes.TryGetValue(typeInfo.FullName, out ModelClass found)) classes[typeInfo.FullName] = found = new ModelClass(typeInfo);
            return found;
        }

        public ModelObjectView GetView(string id, Type type, bool list)
        {
            if (!views.TryGetValue(id, out ModelObjectView view))
            {
                views[id] = view = new ModelObjectView(id, GetClass(XafTypesInfo.Instance.FindTypeInfo(type)), list);
                if (list) view.DetailViewId = DetailViewId(type);
            }
            return view;
        }

        public static string DetailViewId(Type type) => type.Name + "_DetailView";
        public static string ListViewId(Type type) => type.Name + "_ListView";
        public static string LookupListViewId(Type type) => type.Name + "_LookupListView";

        IEnumerator<IModelClass> IEnumerable<IModelClass>.GetEnumerator() => classes.Values.Cast<IModelClass>().ToList().GetEnumerator();
        IEnumerator<IModelView> IEnumerable<IModelView>.GetEnumerator() => views.Values.Cast<IModelView>().ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => classes.Values.ToList().GetEnumerator();

        internal static string ClassCaption(ITypeInfo typeInfo)
        {
            object[] attributes = typeInfo.Type.GetCustomAttributes(true);
            return attributes.OfType<ModelDefaultAttribute>().FirstOrDefault(a => a.PropertyName == "Caption")?.PropertyValue
                ?? AttributeValue(attributes, "XafDisplayNameAttribute", "DisplayName") as string
                ?? AttributeValue(attributes, "DisplayNameAttribute", "DisplayName") as string
                ?? XafMemberInfo.CaptionFromName(typeInfo.Name);
        }

        internal static object AttributeValue(IEnumerable<object> attributes, string attributeName, string propertyName)
        {
            object attribute = attributes.FirstOrDefault(a => a.GetType().Name == attributeName);
            return attribute?.GetType().GetProperty(propertyName)?.GetValue(attribute);
        }

        /// <summary>A member shows as its VisibleInListView/VisibleInDetailView says; else all but the key, and collections only in detail views.</summary>
        internal static bool VisibleIn(IMemberInfo member, bool listView)
        {
            object visible = AttributeValue(member.Attributes, listView ? "VisibleInListViewAttribute" : "VisibleInDetailViewAttribute", "Value");
            if (visible is bool b) return b;
            return !member.IsKey && !(listView && (member.IsList || !member.MemberType.IsArray && typeof(System.Collections.IList).IsAssignableFrom(member.MemberType)));
        }
    }
}
