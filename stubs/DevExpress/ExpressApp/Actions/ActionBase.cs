// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Actions): the base of the
// actions a controller offers: Active/Enabled lists, selection dependency, target criteria, Execute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Utils;

namespace DevExpress.ExpressApp.Actions
{
    public enum SelectionDependencyType { Independent, RequireSingleObject, RequireMultipleObjects }

    public enum TargetObjectsCriteriaMode { TrueAtLeastForOne, TrueForAll }

    public abstract class ActionBase : Component
    {
        /// <summary>Keys the framework uses in <see cref="Active"/> and <see cref="Enabled"/>.</summary>
        public const string RequireSingleObjectContext = "RequireSingleObject", RequireMultipleObjectsContext = "RequireMultipleObjects",
            ControllerActiveKey = "Controller active", ViewTypeKey = "ViewType", ObjectTypeKey = "ObjectType", NestingKey = "Nesting",
            ViewIdKey = "ViewId", CriteriaKey = "TargetObjectsCriteria";

        protected ActionBase(Controller owner, string id, object category)
        {
            Id = id;
            Caption = id;
            Category = category?.ToString();
            Controller = owner;
            owner?.Actions.Add(this);
        }

        public string Id { get; set; }
        public string Caption { get; set; }
        public string Category { get; set; }
        public string ToolTip { get; set; }
        /// <summary>The key that runs the action (e.g. "F9").</summary>
        public string Shortcut { get; set; }
        public string ImageName { get; set; }
        public string ConfirmationMessage { get; set; }
        public object Tag { get; set; }
        public bool QuickAccess { get; set; }
        public ActionItemPaintStyle PaintStyle { get; set; }
        public Controller Controller { get; internal set; }
        public BoolList Active { get; } = new BoolList();
        public BoolList Enabled { get; } = new BoolList();
        public SelectionDependencyType SelectionDependencyType { get; set; }
        public string TargetObjectsCriteria { get; set; }
        public TargetObjectsCriteriaMode TargetObjectsCriteriaMode { get; set; }
        public Type TargetObjectType { get; set; }
        public ViewType TargetViewType { get; set; } = ViewType.Any;
        public Nesting TargetViewNesting { get; set; } = Nesting.Any;
        public string TargetViewId { get; set; }

        /// <summary>The view the action's frame shows.</summary>
        public View View => Controller?.Frame?.View;
        public XafApplication Application => Controller?.Application;

        /// <summary>The objects the action works on: the view's selected objects, else its current object.</summary>
        public IList SelectedObjects
        {
            get
            {
                View view = View;
                if (view == null) return new object[0];
                IList selected = view.SelectedObjects;
                if (selected != null && selected.Count > 0) return selected;
                return view.CurrentObject == null ? new object[0] : new[] { view.CurrentObject };
            }
        }

        public event CancelEventHandler Executing;

        /// <summary>Sets Active for the view the frame shows (type, view kind, nesting, id) and, when active, Enabled for its selection.</summary>
        public virtual void UpdateState()
        {
            View view = View;
            Active.SetItemValue(ObjectTypeKey, TargetObjectType == null || view is ObjectView ov && ov.ObjectTypeInfo != null && TargetObjectType.IsAssignableFrom(ov.ObjectTypeInfo.Type));
            Active.SetItemValue(ViewTypeKey, TargetViewType == ViewType.Any || TargetViewType == ViewType.DetailView && view is DetailView || TargetViewType == ViewType.ListView && view is ListView);
            Active.SetItemValue(NestingKey, TargetViewNesting == Nesting.Any || view != null && (TargetViewNesting == Nesting.Root) == view.IsRoot);
            Active.SetItemValue(ViewIdKey, string.IsNullOrEmpty(TargetViewId) || view != null && TargetViewId.Split(';', ',').Select(s => s.Trim()).Contains(view.Id));
            if (!Active) return;
            int count = SelectedObjects.Count;
            Enabled.SetItemValue(RequireSingleObjectContext, SelectionDependencyType != SelectionDependencyType.RequireSingleObject || count == 1);
            Enabled.SetItemValue(RequireMultipleObjectsContext, SelectionDependencyType != SelectionDependencyType.RequireMultipleObjects || count > 0);
            Enabled.SetItemValue(CriteriaKey, FitsTargetObjectsCriteria());
        }

        bool FitsTargetObjectsCriteria()
        {
            if (string.IsNullOrEmpty(TargetObjectsCriteria)) return true;
            IList objects = SelectedObjects;
            if (objects.Count == 0) return true;
            var fits = objects.Cast<object>().Select(o => Fit(o, TargetObjectsCriteria));
            return TargetObjectsCriteriaMode == TargetObjectsCriteriaMode.TrueForAll ? fits.All(f => f) : fits.Any(f => f);
        }

        /// <summary>Evaluates a criteria text on an object with the object layer's evaluator.</summary>
        internal static bool Fit(object obj, string criteria) => CriteriaEvaluation.Fit(obj, criteria);

        /// <summary>Runs the action if it is active and enabled: Executing (cancelable), then the action's work, then shows the view it asks for.</summary>
        protected bool ExecuteCore(Action<ActionBaseEventArgs> raise, ActionBaseEventArgs args)
        {
            UpdateState();
            if (!Active || !Enabled) return false;
            var cancel = new CancelEventArgs();
            Executing?.Invoke(this, cancel);
            if (cancel.Cancel) return false;
            raise(args);
            Application?.ShowViewStrategy.ShowView(args.ShowViewParameters, new ShowViewSource(Controller?.Frame, this));
            return true;
        }

        public override string ToString() => Id;
    }

    public class ActionBaseEventArgs : EventArgs
    {
        public ActionBaseEventArgs(ActionBase action)
        {
            Action = action;
            SelectedObjects = action.SelectedObjects;
            CurrentObject = action.View?.CurrentObject;
        }
        public ActionBase Action { get; }
        public IList SelectedObjects { get; }
        public object CurrentObject { get; }
        public ShowViewParameters ShowViewParameters { get; } = new ShowViewParameters();
    }

    public class ActionList : List<ActionBase>
    {
        public ActionBase this[string id] => this.FirstOrDefault(a => a.Id == id);
        /// <summary>Adds an action; one that the list already holds stays listed once.</summary>
        public new void Add(ActionBase action) { if (!Contains(action)) base.Add(action); }
    }
}
