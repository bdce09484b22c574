// Stand-in for the vendor's application framework (DevExpress.ExpressApp): controllers. A view
// controller is active on a frame's view when its target object type, view type, nesting and id fit.
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Utils;

namespace DevExpress.ExpressApp
{
    public enum ViewType { Any, DetailView, ListView, DashboardView }

    public enum Nesting { Any, Root, Nested }

    public enum WindowType { Any, Main, Child }

    public abstract class Controller : Component
    {
        public const string ControllerActiveKey = "Controller active";
        protected const string FrameFitsKey = "Frame fits";

        protected Controller()
        {
            Name = GetType().FullName;
            Active.ResultValueChanged += (s, e) => OnActiveChanged();
        }

        public string Name { get; set; }
        public BoolList Active { get; } = new BoolList();
        public ActionList Actions { get; } = new ActionList();
        public Frame Frame { get; private set; }
        public XafApplication Application { get; internal set; }

        public event EventHandler Activated;
        public event EventHandler Deactivated;

        public void SetFrame(Frame frame)
        {
            Frame = frame;
            if (frame != null) Application = frame.Application ?? Application;
            OnFrameAssigned();
        }

        protected virtual void OnFrameAssigned() { }
        protected virtual void OnActivated() { }
        protected virtual void OnDeactivated() { }

        bool activated;

        void OnActiveChanged()
        {
            if (Active.ResultValue && !activated)
            {
                activated = true;
                OnActivated();
                Activated?.Invoke(this, EventArgs.Empty);
                UpdateActions();
            }
            else if (!Active.ResultValue && activated)
            {
                activated = false;
                OnDeactivated();
                Deactivated?.Invoke(this, EventArgs.Empty);
                UpdateActions();
            }
        }

        /// <summary>Sets each action's state for the frame's view, then lets the controller adjust it.</summary>
        public void UpdateActions()
        {
            foreach (ActionBase action in Actions)
            {
                action.Controller = this;
                action.Active.SetItemValue(ControllerActiveKey, Active.ResultValue);
                if (Frame?.View == null || !Active.ResultValue) continue;
                action.UpdateState();
                UpdateActionActivity(action);
            }
        }

        protected virtual void UpdateActionActivity(ActionBase action) { }

        public T GetController<T>() where T : Controller => Frame?.GetController<T>();
    }

    public class ViewController : Controller
    {
        public Type TargetObjectType { get; set; }
        public ViewType TargetViewType { get; set; } = ViewType.Any;
        public Nesting TargetViewNesting { get; set; } = Nesting.Any;
        public string TargetViewId { get; set; }
        protected virtual Type TypeOfView { get; set; } = typeof(View);

        public View View { get; private set; }
        public IObjectSpace ObjectSpace => View?.ObjectSpace;

        /// <summary>A view controller is active only on a view that fits it; a frame without a view has none.</summary>
        public ViewController() { Active.SetItemValue(FrameFitsKey, false); }

        public event EventHandler ViewControlsCreated;

        /// <summary>Binds the controller to a view (or none): it becomes active when the view fits its targets.</summary>
        public void SetView(View view)
        {
            if (View != null) { View.ControlsCreated -= View_ControlsCreated; View.ControlsDestroying -= View_ControlsDestroying; }
            Active.SetItemValue(FrameFitsKey, false);
            View = view;
            if (view == null) return;
            view.ControlsCreated += View_ControlsCreated;
            view.ControlsDestroying += View_ControlsDestroying;
            Active.SetItemValue(FrameFitsKey, Fits(view));
            if (Active.ResultValue && view.IsControlCreated) View_ControlsCreated(view, EventArgs.Empty);
        }

        public bool Fits(View view)
        {
            if (!TypeOfView.IsInstanceOfType(view)) return false;
            if (TargetViewType == ViewType.DetailView && !(view is DetailView) || TargetViewType == ViewType.ListView && !(view is ListView)) return false;
            if (TargetViewNesting != Nesting.Any && (TargetViewNesting == Nesting.Root) != view.IsRoot) return false;
            if (!string.IsNullOrEmpty(TargetViewId) && !TargetViewId.Split(';', ',').Select(s => s.Trim()).Contains(view.Id)) return false;
            if (TargetObjectType != null)
            {
                Type type = (view as ObjectView)?.ObjectTypeInfo?.Type;
                if (type == null || !TargetObjectType.IsAssignableFrom(type)) return false;
            }
            return true;
        }

        void View_ControlsCreated(object sender, EventArgs e)
        {
            if (!Active.ResultValue) return;
            OnViewControlsCreated();
            ViewControlsCreated?.Invoke(this, EventArgs.Empty);
        }

        void View_ControlsDestroying(object sender, EventArgs e)
        {
            if (Active.ResultValue) OnViewControlsDestroying();
        }

        protected virtual void OnViewControlsCreated() { }
        protected virtual void OnViewControlsDestroying() { }
    }

    public class ViewController<ViewType> : ViewController where ViewType : View
    {
        public ViewController() { TypeOfView = typeof(ViewType); }
        public new ViewType View => (ViewType)base.View;
    }

    public class ObjectViewController<ViewType, ObjectType> : ViewController<ViewType> where ViewType : ObjectView
    {
        public ObjectViewController() { TargetObjectType = typeof(ObjectType); }
        public ObjectType ViewCurrentObject => View?.CurrentObject is ObjectType current ? current : default(ObjectType);
    }

    public class WindowController : Controller
    {
        public WindowType TargetWindowType { get; set; }
        public Window Window => Frame as Window;

        /// <summary>Active on a window that fits the target window type.</summary>
        internal void UpdateFit()
        {
            Window window = Window;
            Active.SetItemValue(FrameFitsKey, window != null && (TargetWindowType == WindowType.Any || (TargetWindowType == WindowType.Main) == window.IsMain));
        }
    }
}
