// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Editors): the items of a
// detail view (property editors reading and writing a member of the current object) and list editors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;

namespace DevExpress.ExpressApp.Editors
{
    public enum ViewEditMode { View, Edit }

    public enum ViewItemVisibility { Show, Hide, ShowEmptySpace }

    public interface IAppearanceVisibility
    {
        ViewItemVisibility Visibility { get; set; }
    }

    public interface IAppearanceEnabled
    {
        bool Enabled { get; set; }
    }

    /// <summary>An item that needs the object space and application (for lookups, popups).</summary>
    public interface IComplexViewItem
    {
        void Setup(IObjectSpace objectSpace, XafApplication application);
    }

    public abstract class ViewItem : IAppearanceVisibility
    {
        ViewItemVisibility visibility;

        protected ViewItem(Type objectType, string id)
        {
            ObjectType = objectType;
            Id = id;
        }

        public string Id { get; }
        public Type ObjectType { get; }
        public virtual string Caption { get; set; }
        public CompositeView View { get; private set; }
        public object Control { get; private set; }
        public bool IsControlCreated => Control != null;
        public virtual object CurrentObject { get; set; }

        public ViewItemVisibility Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        public event EventHandler ControlCreated;

        public void SetView(CompositeView view) { View = view; }

        public void CreateControl()
        {
            if (IsControlCreated) return;
            // A null from CreateControlCore is replaced by a bare placeholder object, so
            // IsControlCreated turns true and ReadValue still runs without a real control. In XAF,
            // CreateControlCore is abstract and each editor builds its own control.
            Control = CreateControlCore() ?? new object();
            OnControlCreated();
        }

        protected virtual void OnControlCreated() => ControlCreated?.Invoke(this, EventArgs.Empty);

        /// <summary>The UI host's control for the item; none in the plain host.</summary>
        protected virtual object CreateControlCore() => null;

        public virtual void BreakLinksToControl() { Control = null; }

        public override string ToString() => Id;
    }

    /// <summary>Edits one member of the view's current object: reads it into the control, writes the control's value back.</summary>
    public class PropertyEditor : ViewItem, IAppearanceEnabled
    {
        object plainValue;
        bool inReadValue;

        public PropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model?.Id)
        {
            Model = model;
            Caption = model?.Caption;
            DisplayFormat = model?.DisplayFormat;
            EditMask = model?.EditMask;
            MemberInfo = model?.MemberInfo ?? XafTypesInfo.Instance.FindTypeInfo(objectType)?.FindMember(model?.PropertyName);
            if (model != null && !model.AllowEdit) AllowEdit.SetItemValue("Model.AllowEdit", false);
            if (MemberInfo != null && MemberInfo.IsReadOnly) AllowEdit.SetItemValue("MemberIsNotReadOnly", false);
        }

        public IModelMemberViewItem Model { get; }
        public IMemberInfo MemberInfo { get; }
        public string PropertyName => MemberInfo?.Name ?? Model?.PropertyName;
        public string DisplayFormat { get; set; }
        public string EditMask { get; set; }
        public BoolList AllowEdit { get; } = new BoolList();
        public bool Enabled { get => AllowEdit.ResultValue; set => AllowEdit.SetItemValue("Appearance", value); }
        public string ErrorMessage { get; set; }

        public override object CurrentObject
        {
            get => base.CurrentObject;
            set { base.CurrentObject = value; ReadValue(); }
        }

        public object PropertyValue
        {
            get => CurrentObject == null || MemberInfo == null ? null : MemberInfo.GetValue(CurrentObject);
            set { if (CurrentObject != null && MemberInfo != null) MemberInfo.SetValue(CurrentObject, value); }
        }

        /// <summary>The value in the editor (the control's, or the plain host's own store).</summary>
        public object ControlValue => IsControlCreated ? GetControlValueCore() : plainValue;

        /// <summary>Whether the editor is reading the member's value into its control.</summary>
        protected bool IsValueReading => inReadValue;

        public event EventHandler ControlValueChanged;

        protected virtual object GetControlValueCore() => plainValue;

        /// <summary>Puts the member's value into the editor.</summary>
        public void ReadValue()
        {
            inReadValue = true;
            try
            {
                plainValue = PropertyValue;
                if (IsControlCreated) ReadValueCore();
            }
            finally { inReadValue = false; }
        }

        protected virtual void ReadValueCore() { }

        /// <summary>Writes the editor's value to the member; a change that the object told no one of, its object space tells the object.</summary>
        public void WriteValue()
        {
            if (!AllowEdit.ResultValue) return;
            IObjectSpace objectSpace = View?.ObjectSpace;
            object old = PropertyValue;
            bool told = false;
            EventHandler<ObjectChangedEventArgs> changed = (s, e) => told |= e.Object == CurrentObject && e.PropertyName == PropertyName;
            if (objectSpace != null) objectSpace.ObjectChanged += changed;
            try { WriteValueCore(); }
            finally { if (objectSpace != null) objectSpace.ObjectChanged -= changed; }
            if (!told && !Equals(old, PropertyValue)) objectSpace?.SetModified(CurrentObject, MemberInfo);
        }

        protected virtual void WriteValueCore() => PropertyValue = ControlValue;

        /// <summary>The UI host (and the plain host's callers) set the editor's value here.</summary>
        public void SetControlValue(object value)
        {
            plainValue = value;
            OnControlValueChanged();
        }

        protected virtual void OnControlValueChanged()
        {
            if (inReadValue) return;
            ControlValueChanged?.Invoke(this, EventArgs.Empty);
            if (View != null) WriteValue();
        }

        protected override void OnControlCreated()
        {
            ReadValue();
            base.OnControlCreated();
        }
    }

    /// <summary>A property editor for a collection member: shows a nested list view ("Class_Member_ListView") in a nested frame.</summary>
    public class ListPropertyEditor : PropertyEditor, IComplexViewItem
    {
        XafApplication application;
        IObjectSpace objectSpace;

        public ListPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }

        public NestedFrame Frame { get; private set; }
        public ListView ListView => Frame?.View as ListView;

        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            this.objectSpace = objectSpace;
            this.application = application;
        }

        protected override object CreateControlCore()
        {
            if (application != null && CurrentObject != null && MemberInfo != null)
            {
                Frame = application.CreateNestedFrame(this);
                var source = new PropertyCollectionSource(objectSpace, MemberInfo.Owner.Type, CurrentObject, MemberInfo);
                Frame.SetView(application.CreateListView(ObjectType.Name + "_" + MemberInfo.Name + "_ListView", source, false));
                Frame.View.CreateControls();
                return Frame.View.Control;
            }
            return base.CreateControlCore();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(Type propertyType, bool isDefaultEditor) { PropertyType = propertyType; IsDefaultEditor = isDefaultEditor; }
        public PropertyEditorAttribute(Type propertyType, string alias, bool isDefaultEditor) : this(propertyType, isDefaultEditor) { Alias = alias; }
        public Type PropertyType { get; }
        public string Alias { get; }
        public bool IsDefaultEditor { get; }
    }

    /// <summary>Shows a list view's objects; the UI host derives a grid from it.</summary>
    public abstract class ListEditor
    {
        protected ListEditor(IModelListView model) { Model = model; }

        public IModelListView Model { get; }
        public object Control { get; private set; }
        public object DataSource { get; set; }
        public virtual object FocusedObject { get; set; }

        public event EventHandler SelectionChanged;
        public event EventHandler ControlsCreated;

        public object CreateControls()
        {
            // A null from CreateControlsCore becomes a placeholder object here. In XAF,
            // CreateControlsCore is abstract and each list editor creates its own grid or list
            // control.
            Control = CreateControlsCore() ?? new object();
            ControlsCreated?.Invoke(this, EventArgs.Empty);
            return Control;
        }

        protected virtual object CreateControlsCore() => null;

        public virtual IList GetSelectedObjects() => FocusedObject == null ? new List<object>() : new List<object> { FocusedObject };

        protected void OnSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);

        public virtual void Refresh() { }
    }

    /// <summary>A list editor with columns from the model: ApplyModel shows the model's columns, SaveModel keeps the control's.</summary>
    public class ColumnsListEditor : ListEditor
    {
        public ColumnsListEditor(IModelListView model) : base(model) { }

        public IList<ColumnWrapper> Columns =>
            Model == null ? new List<ColumnWrapper>() :
            Model.Columns.Where(c => (c.Index ?? 0) >= 0).OrderBy(c => c.Index ?? 0).Select(c => new ColumnWrapper(c)).ToList();

        /// <summary>
        /// ApplyModel and SaveModel do nothing in this stub. XAF's ColumnsListEditor builds the
        /// control's columns from the model's columns and writes column changes back to the model.
        /// </summary>
        public virtual void ApplyModel() { }
        public virtual void SaveModel() { }
    }

    public class ColumnWrapper
    {
        internal ColumnWrapper(IModelColumn model) { Model = model; }
        public IModelColumn Model { get; }
        public string Id => Model.Id;
        public string PropertyName => Model.PropertyName;
        public string Caption => Model.Caption;
    }
}
