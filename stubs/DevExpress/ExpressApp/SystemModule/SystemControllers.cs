// Stand-in for the vendor's application framework (DevExpress.ExpressApp.SystemModule): the system
// module and its controllers (dialog, new, delete, save/cancel, refresh, filter, open current object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Actions;

namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>The module every application loads first: it brings the system controllers.</summary>
    public sealed class SystemModule : ModuleBase
    {
        protected override IEnumerable<Type> GetDeclaredExportedTypes() => new Type[0];

        /// <summary>
        /// The framework's SystemModule declares many more controllers, and there the clone
        /// controller comes from the separate CloneObject module; this stub lists only these seven.
        /// </summary>
        protected override IEnumerable<Type> GetDeclaredControllerTypes() => new[]
        {
            typeof(NewObjectViewController), typeof(DeleteObjectsViewController), typeof(ModificationsController),
            typeof(RefreshController), typeof(FilterController), typeof(ListViewProcessCurrentObjectController),
            // The program's clone controllers find the Clone action in every object view's frame.
            typeof(CloneObject.CloneObjectViewController),
        };
    }

    public class DialogControllerAcceptingEventArgs : CancelEventArgs
    {
        public DialogControllerAcceptingEventArgs(SimpleActionExecuteEventArgs acceptActionArgs) { AcceptActionArgs = acceptActionArgs; }
        public SimpleActionExecuteEventArgs AcceptActionArgs { get; }
    }

    /// <summary>OK and Cancel of a popup window: OK raises Accepting (cancelable), saves when asked, and closes the window.</summary>
    public class DialogController : WindowController
    {
        public DialogController()
        {
            AcceptAction = new SimpleAction(this, "DialogOK", "PopupActions") { Caption = "OK" };
            CancelAction = new SimpleAction(this, "DialogCancel", "PopupActions") { Caption = "Cancel" };
            AcceptAction.Execute += (s, e) => Accept(e);
            CancelAction.Execute += (s, e) => Cancel(e);
        }

        public SimpleAction AcceptAction { get; }
        public SimpleAction CancelAction { get; }
        public bool SaveOnAccept { get; set; } = true;

        public event EventHandler<DialogControllerAcceptingEventArgs> Accepting;
        public event EventHandler Cancelling;
        public event EventHandler ViewClosed;
        public event EventHandler WindowTemplateChanged;
        internal event Action Accepted;
        internal event Action Cancelled;

        protected override void OnFrameAssigned()
        {
            base.OnFrameAssigned();
            if (Frame != null) Frame.TemplateChanged += (s, e) => WindowTemplateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Accept(SimpleActionExecuteEventArgs args)
        {
            var accepting = new DialogControllerAcceptingEventArgs(args);
            Accepting?.Invoke(this, accepting);
            if (accepting.Cancel) return;
            View view = Frame?.View;
            if (SaveOnAccept && view?.ObjectSpace != null && view.ObjectSpace.IsModified) view.ObjectSpace.CommitChanges();
            Accepted?.Invoke();
            Close();
        }

        protected virtual void Cancel(SimpleActionExecuteEventArgs args)
        {
            Cancelling?.Invoke(this, EventArgs.Empty);
            Cancelled?.Invoke();
            Close();
        }

        void Close()
        {
            Window?.Close();
            ViewClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ObjectCreatingEventArgs : CancelEventArgs
    {
        public ObjectCreatingEventArgs(Type objectType, IObjectSpace objectSpace) { ObjectType = objectType; ObjectSpace = objectSpace; }
        public Type ObjectType { get; }
        public IObjectSpace ObjectSpace { get; set; }
        public object NewObject { get; set; }
        public bool ShowDetailView { get; set; } = true;
    }

    public class ObjectCreatedEventArgs : EventArgs
    {
        public ObjectCreatedEventArgs(object createdObject, IObjectSpace objectSpace) { CreatedObject = createdObject; ObjectSpace = objectSpace; }
        public object CreatedObject { get; }
        public IObjectSpace ObjectSpace { get; }
    }

    public class ProcessNewObjectEventArgs : HandledEventArgs
    {
        public ProcessNewObjectEventArgs(object newObject, IObjectSpace objectSpace, IList collection) { NewObject = newObject; ObjectSpace = objectSpace; Collection = collection; }
        public object NewObject { get; }
        public IObjectSpace ObjectSpace { get; }
        public IList Collection { get; }
    }

    /// <summary>New: creates an object of the view's type (in its own object space for a root view, in a nested one of the owner's for an aggregated collection) and shows it in a detail view.</summary>
    public class NewObjectViewController : ViewController
    {
        public NewObjectViewController()
        {
            NewObjectAction = new SingleChoiceAction(this, "New", "ObjectsCreation") { Caption = "New" };
            NewObjectAction.Execute += (s, e) => New(e);
        }

        public SingleChoiceAction NewObjectAction { get; }

        public event EventHandler<ObjectCreatingEventArgs> ObjectCreating;
        public event EventHandler<ObjectCreatedEventArgs> ObjectCreated;
        public event EventHandler<ProcessNewObjectEventArgs> CustomAddObjectToCollection;

        protected override void OnActivated()
        {
            base.OnActivated();
            NewObjectAction.Items.Clear();
            // Only the view's own type becomes a choice item here, whereas the framework's New
            // action also offers the creatable descendant types of that type.
            if (View is ObjectView view && view.ObjectTypeInfo != null) NewObjectAction.Items.Add(new ChoiceActionItem(view.ObjectTypeInfo.Name, view.ObjectTypeInfo.Type));
        }

        protected override void UpdateActionActivity(ActionBase action)
        {
            base.UpdateActionActivity(action);
            if (action == NewObjectAction && View != null) action.Enabled.SetItemValue("View.AllowNew", View.AllowNew);
        }

        protected virtual void New(SingleChoiceActionExecuteEventArgs e)
        {
            Type type = e.SelectedChoiceActionItem?.Data as Type ?? (View as ObjectView)?.ObjectTypeInfo?.Type;
            if (type == null) return;
            bool nested = !View.IsRoot, aggregated = ListViewProcessCurrentObjectController.IsAggregated(View);
            IObjectSpace objectSpace = aggregated ? View.ObjectSpace.CreateNestedObjectSpace() : nested ? View.ObjectSpace : Application.CreateObjectSpace();
            var creating = new ObjectCreatingEventArgs(type, objectSpace);
            ObjectCreating?.Invoke(this, creating);
            if (creating.Cancel) return;
            object obj = creating.NewObject ?? creating.ObjectSpace.CreateObject(type);
            if (nested && View is ListView listView)
            {
                var add = new ProcessNewObjectEventArgs(obj, creating.ObjectSpace, listView.CollectionSource.List);
                CustomAddObjectToCollection?.Invoke(this, add);
                var source = listView.CollectionSource as PropertyCollectionSource;
                if (!add.Handled && aggregated) ((IList)source.MemberInfo.GetValue(creating.ObjectSpace.GetObject(source.MasterObject))).Add(obj);
                else if (!add.Handled) listView.CollectionSource.Add(obj);
            }
            ObjectCreated?.Invoke(this, new ObjectCreatedEventArgs(obj, creating.ObjectSpace));
            if (creating.ShowDetailView) e.ShowViewParameters.CreatedView = Application.CreateDetailView(creating.ObjectSpace, obj, !nested || aggregated);
        }
    }

    /// <summary>Delete: deletes the selected objects, committing at once in a root list view.</summary>
    public class DeleteObjectsViewController : ViewController
    {
        public DeleteObjectsViewController()
        {
            // No confirmation message is set, so Delete removes the selected objects without
            // asking, unlike the framework's Delete action, which asks the user first.
            DeleteAction = new SimpleAction(this, "Delete", "Edit") { Caption = "Delete", SelectionDependencyType = SelectionDependencyType.RequireMultipleObjects };
            DeleteAction.Execute += (s, e) => Delete(e);
        }

        public SimpleAction DeleteAction { get; }

        protected override void UpdateActionActivity(ActionBase action)
        {
            base.UpdateActionActivity(action);
            if (action == DeleteAction && View != null) action.Enabled.SetItemValue("View.AllowDelete", View.AllowDelete);
        }

        protected virtual void Delete(SimpleActionExecuteEventArgs e)
        {
            IObjectSpace objectSpace = View.ObjectSpace;
            foreach (object obj in e.SelectedObjects.Cast<object>().ToList())
            {
                objectSpace.Delete(obj);
                (View as ListView)?.CollectionSource.Remove(obj);
            }
            if (View.IsRoot) objectSpace.CommitChanges();
            if (View is DetailView && View.IsRoot) View.Close();
        }
    }

    public enum ModificationsHandlingMode { AutoRollback, AutoCommit, Confirmation, Before }

    /// <summary>Save and Cancel of a view's changes.</summary>
    public class ModificationsController : ViewController
    {
        public ModificationsController()
        {
            SaveAction = new SimpleAction(this, "Save", "Save") { Caption = "Save" };
            SaveAndCloseAction = new SimpleAction(this, "SaveAndClose", "Save") { Caption = "Save and Close" };
            CancelAction = new SimpleAction(this, "Cancel", "Edit") { Caption = "Cancel" };
            SaveAction.Execute += (s, e) => Save(e);
            SaveAndCloseAction.Execute += (s, e) => { Save(e); View.Close(); };
            CancelAction.Execute += (s, e) => Cancel(e);
        }

        public SimpleAction SaveAction { get; }
        public SimpleAction SaveAndCloseAction { get; }
        public SimpleAction CancelAction { get; }
        /// <summary>
        /// Nothing in this stub reads this mode, so closing a view never commits, rolls back or
        /// asks about unsaved changes, as the framework's controller does according to it.
        /// </summary>
        public ModificationsHandlingMode ModificationsHandlingMode { get; set; }

        protected virtual void Save(SimpleActionExecuteEventArgs e) => View.ObjectSpace.CommitChanges();

        protected virtual void Cancel(SimpleActionExecuteEventArgs e)
        {
            View.ObjectSpace.Rollback();
            View.Refresh();
        }
    }

    /// <summary>Refresh: reloads the view's objects from the store.</summary>
    public class RefreshController : ViewController
    {
        public RefreshController()
        {
            RefreshAction = new SimpleAction(this, "Refresh", "View") { Caption = "Refresh" };
            RefreshAction.Execute += (s, e) => { View.ObjectSpace.Refresh(); View.Refresh(); };
        }

        public SimpleAction RefreshAction { get; }
    }

    /// <summary>The full-text search of a list view: keeps the objects whose shown text members contain the text.</summary>
    public class FilterController : ViewController<ListView>
    {
        const string CriteriaKey = "FullTextSearch";

        public FilterController()
        {
            FullTextFilterAction = new ParametrizedAction(this, "FullTextSearch", "FullTextSearch", typeof(string)) { Caption = "Search" };
            FullTextFilterAction.Execute += (s, e) => Search(e.ParameterCurrentValue as string);
        }

        public ParametrizedAction FullTextFilterAction { get; }

        void Search(string text)
        {
            if (string.IsNullOrEmpty(text)) { View.CollectionSource.Criteria.Remove(CriteriaKey); return; }
            var conditions = View.Model.Columns.Where(c => (c.Index ?? 0) >= 0 && c.MemberInfo.MemberType == typeof(string))
                .Select(c => (CriteriaOperator)new FunctionOperator(FunctionOperatorType.Contains, new OperandProperty(c.PropertyName), new OperandValue(text)));
            View.CollectionSource.Criteria[CriteriaKey] = CriteriaOperator.Or(conditions.ToArray());
        }
    }

    public class CustomProcessListViewSelectedItemEventArgs : HandledEventArgs
    {
        public CustomProcessListViewSelectedItemEventArgs(SimpleActionExecuteEventArgs innerArgs) { InnerArgs = innerArgs; }
        public SimpleActionExecuteEventArgs InnerArgs { get; }
    }

    /// <summary>Opens a list view's current object in a detail view, unless a handler takes it.</summary>
    public class ListViewProcessCurrentObjectController : ViewController<ListView>
    {
        public ListViewProcessCurrentObjectController()
        {
            ProcessCurrentObjectAction = new SimpleAction(this, "ListViewShowObject", "ListView") { SelectionDependencyType = SelectionDependencyType.RequireSingleObject };
            ProcessCurrentObjectAction.Execute += (s, e) => Process(e);
        }

        public SimpleAction ProcessCurrentObjectAction { get; }

        internal static bool IsAggregated(View view) => (view as ListView)?.CollectionSource is PropertyCollectionSource source && source.MemberInfo.IsAggregated;

        public event EventHandler<CustomProcessListViewSelectedItemEventArgs> CustomProcessSelectedItem;

        protected virtual void Process(SimpleActionExecuteEventArgs e)
        {
            var args = new CustomProcessListViewSelectedItemEventArgs(e);
            CustomProcessSelectedItem?.Invoke(this, args);
            if (args.Handled || e.CurrentObject == null) return;
            // An item of an aggregated collection opens in a nested object space of its owner's: its save writes into the owner's objects.
            IObjectSpace objectSpace = IsAggregated(View) ? View.ObjectSpace.CreateNestedObjectSpace() : Application.CreateObjectSpace();
            e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, objectSpace.GetObject(e.CurrentObject), true);
        }
    }
}
