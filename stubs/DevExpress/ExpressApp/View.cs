// Stand-in for the vendor's application framework (DevExpress.ExpressApp): views (detail, list,
// composite) over an object space, with their current and selected objects and their items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;

namespace DevExpress.ExpressApp
{
    public abstract class View : IDisposable
    {
        /// <summary>The type info of the objects an object view shows (null for other views).</summary>
        public ITypeInfo ObjectTypeInfo { get; protected set; }

        object currentObject;

        protected View(IModelView model, IObjectSpace objectSpace, XafApplication application, bool isRoot)
        {
            Model = model;
            Id = model?.Id;
            Caption = model?.Caption;
            ObjectSpace = objectSpace;
            Application = application;
            IsRoot = isRoot;
            if (model != null && !model.AllowEdit) AllowEdit.SetItemValue("Model.AllowEdit", false);
            if (model != null && !model.AllowNew) AllowNew.SetItemValue("Model.AllowNew", false);
            if (model != null && !model.AllowDelete) AllowDelete.SetItemValue("Model.AllowDelete", false);
        }

        public string Id { get; protected set; }
        public string Caption { get; set; }
        public IModelView Model { get; }
        public IObjectSpace ObjectSpace { get; }
        public XafApplication Application { get; }
        public bool IsRoot { get; }
        public BoolList AllowEdit { get; } = new BoolList();
        public BoolList AllowNew { get; } = new BoolList();
        public BoolList AllowDelete { get; } = new BoolList();
        public object Control { get; protected set; }
        public bool IsControlCreated => Control != null;
        public bool IsDisposed { get; private set; }
        public bool RaiseObjectChangedOnControlValueChanged { get; set; }

        public virtual object CurrentObject
        {
            get => currentObject;
            set
            {
                if (ReferenceEquals(currentObject, value)) return;
                currentObject = value;
                OnCurrentObjectChanged();
            }
        }

        public virtual IList SelectedObjects => CurrentObject == null ? new object[0] : new[] { CurrentObject };

        public event EventHandler CurrentObjectChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler ControlsCreated;
        public event EventHandler ControlsDestroying;
        public event EventHandler Closed;

        protected virtual void OnCurrentObjectChanged()
        {
            CurrentObjectChanged?.Invoke(this, EventArgs.Empty);
            OnSelectionChanged();
        }

        protected void OnSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Creates the view's controls (the UI host creates real ones in <see cref="CreateControlsCore"/>).</summary>
        public void CreateControls()
        {
            if (IsControlCreated) return;
            // With no UI host, CreateControlsCore gives null and a plain object is stored as the
            // Control, so IsControlCreated turns true and ControlsCreated still fires; in the
            // framework a view's Control is the platform's real UI control.
            Control = CreateControlsCore() ?? new object();
            ControlsCreated?.Invoke(this, EventArgs.Empty);
        }

        protected virtual object CreateControlsCore() => null;

        public virtual void BreakLinksToControls()
        {
            if (!IsControlCreated) return;
            ControlsDestroying?.Invoke(this, EventArgs.Empty);
            Control = null;
        }

        /// <summary>Reloads the view's data from its object space.</summary>
        public virtual void Refresh() { }

        /// <summary>Reloads the view's data; the flag asks for its child views to be refreshed too.</summary>
        public void Refresh(bool refreshChildren) => Refresh();

        /// <summary>
        /// Close never refuses in this stub: no handler is asked whether the view may close, Closed
        /// is raised before disposal, and the result is always true. The framework's View.Close
        /// first lets QueryCanClose handlers cancel the close, and then it returns false.
        /// </summary>
        public bool Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
            Dispose();
            return true;
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            BreakLinksToControls();
            IsDisposed = true;
        }

        public override string ToString() => Id;
    }

    public abstract class ObjectView : View
    {
        protected ObjectView(IModelObjectView model, IObjectSpace objectSpace, XafApplication application, bool isRoot, Type objectType)
            : base(model, objectSpace, application, isRoot)
        {
            ObjectTypeInfo = XafTypesInfo.Instance.FindTypeInfo(objectType);
        }

        public new IModelObjectView Model => (IModelObjectView)base.Model;
    }

    public abstract class CompositeView : ObjectView
    {
        readonly List<ViewItem> items = new List<ViewItem>();

        protected CompositeView(IModelObjectView model, IObjectSpace objectSpace, XafApplication application, bool isRoot, Type objectType)
            : base(model, objectSpace, application, isRoot, objectType) { }

        public IList<ViewItem> Items => items;

        /// <summary>The layout of the items; the UI host sets its own.</summary>
        public object LayoutManager { get; set; }

        public void AddItem(ViewItem item)
        {
            items.Add(item);
            item.SetView(this);
        }

        public ViewItem FindItem(string id) => items.FirstOrDefault(i => i.Id == id);

        public IList<T> GetItems<T>() => items.OfType<T>().ToList();

        protected override object CreateControlsCore()
        {
            foreach (ViewItem item in items) item.CreateControl();
            return base.CreateControlsCore();
        }

        public override void BreakLinksToControls()
        {
            foreach (ViewItem item in items) item.BreakLinksToControl();
            base.BreakLinksToControls();
        }
    }

    public class DetailView : CompositeView
    {
        ViewEditMode viewEditMode = ViewEditMode.Edit;

        public DetailView(IModelDetailView model, IObjectSpace objectSpace, object obj, XafApplication application, bool isRoot)
            : base(model, objectSpace, application, isRoot, obj?.GetType() ?? model?.ModelClass?.TypeInfo?.Type ?? typeof(object))
        {
            if (model != null)
                foreach (IModelMemberViewItem item in model.Items.OrderBy(i => i.Index ?? 0).Where(i => (i.Index ?? 0) >= 0))
                    AddItem(application != null ? application.CreatePropertyEditor(item, ObjectTypeInfo.Type) : new PropertyEditor(ObjectTypeInfo.Type, item));
            CurrentObject = obj;
        }

        public new IModelDetailView Model => (IModelDetailView)base.Model;

        public ViewEditMode ViewEditMode
        {
            get => viewEditMode;
            set
            {
                viewEditMode = value;
                AllowEdit.SetItemValue("ViewEditMode", value == ViewEditMode.Edit);
            }
        }

        protected override void OnCurrentObjectChanged()
        {
            foreach (PropertyEditor editor in GetItems<PropertyEditor>()) editor.CurrentObject = CurrentObject;
            base.OnCurrentObjectChanged();
        }

        public override void Refresh()
        {
            if (CurrentObject != null && ObjectSpace != null) CurrentObject = ObjectSpace.GetObject(CurrentObject);
            foreach (PropertyEditor editor in GetItems<PropertyEditor>()) editor.ReadValue();
        }
    }

    public class ListView : ObjectView
    {
        IList selectedObjects = new List<object>();

        public ListView(IModelListView model, CollectionSourceBase collectionSource, XafApplication application, bool isRoot)
            : base(model, collectionSource.ObjectSpace, application, isRoot, collectionSource.ObjectTypeInfo?.Type ?? model?.ModelClass?.TypeInfo?.Type ?? typeof(object))
        {
            CollectionSource = collectionSource;
            Editor = application?.CreateListEditor(model, this) ?? new ColumnsListEditor(model);
            Editor.SelectionChanged += (s, e) => SetSelection(Editor.GetSelectedObjects());
            collectionSource.CollectionChanged += (s, e) =>
            {
                if (!IsControlCreated) return;
                Editor.DataSource = CollectionSource.List;
                Editor.Refresh();
            };
        }

        public new IModelListView Model => (IModelListView)base.Model;
        public CollectionSourceBase CollectionSource { get; }
        public ListEditor Editor { get; }

        public override IList SelectedObjects => selectedObjects;

        /// <summary>Selects objects of the list (the UI host calls it when the user selects rows).</summary>
        public void SetSelection(IList objects)
        {
            selectedObjects = objects ?? new List<object>();
            object current = selectedObjects.Count > 0 ? selectedObjects[0] : null;
            if (!ReferenceEquals(current, base.CurrentObject)) base.CurrentObject = current;
            else OnSelectionChanged();
        }

        public override object CurrentObject
        {
            get => base.CurrentObject;
            set => SetSelection(value == null ? new List<object>() : new List<object> { value });
        }

        protected override object CreateControlsCore()
        {
            Editor.DataSource = CollectionSource.List;
            return Editor.CreateControls();
        }

        public override void Refresh() => CollectionSource.Reload();
    }
}
