// Stand-in for the vendor's application framework (DevExpress.ExpressApp): frames and windows that
// show a view and hold the controllers, and the parameters for showing a view.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Templates;

namespace DevExpress.ExpressApp
{
    public enum TemplateContext { Undefined, ApplicationWindow, View, PopupWindow, LookupWindow, NestedFrame }

    public enum TargetWindow { Default, Current, NewWindow, NewModalWindow }

    public enum InformationType { Info, Warning, Error, Success }

    public enum InformationPosition { Top, Bottom, Left, Right }

    public class Frame : IDisposable
    {
        readonly List<Controller> controllers = new List<Controller>();

        public Frame(XafApplication application, TemplateContext context, params Controller[] controllers)
        {
            Application = application;
            Context = context;
            RegisterControllers(controllers);
        }

        public XafApplication Application { get; }
        public TemplateContext Context { get; }
        public View View { get; private set; }
        public IList<Controller> Controllers => controllers;
        public IFrameTemplate Template { get; private set; }
        public bool IsDisposed { get; private set; }

        public event EventHandler TemplateChanged;

        public void RegisterControllers(IEnumerable<Controller> added)
        {
            foreach (Controller controller in added)
            {
                if (controller == null || controllers.Contains(controller)) continue;
                controllers.Add(controller);
                controller.Application = Application;
                controller.SetFrame(this);
                (controller as WindowController)?.UpdateFit();
                if (View != null) (controller as ViewController)?.SetView(View);
            }
        }

        public T GetController<T>() where T : Controller => controllers.OfType<T>().FirstOrDefault();

        /// <summary>Shows a view: the view controllers leave the old one and activate on the new one where it fits.</summary>
        public virtual bool SetView(View view)
        {
            foreach (ViewController controller in controllers.OfType<ViewController>()) controller.SetView(null);
            View = view;
            foreach (ViewController controller in controllers.OfType<ViewController>()) controller.SetView(view);
            if (view != null)
            {
                view.SelectionChanged += (s, e) => UpdateActions();
                foreach (IComplexViewItem item in (view as CompositeView)?.GetItems<IComplexViewItem>() ?? new IComplexViewItem[0])
                    item.Setup(view.ObjectSpace, Application);
            }
            Template?.SetView(view);
            UpdateActions();
            return true;
        }

        public void UpdateActions()
        {
            foreach (Controller controller in controllers.ToList()) controller.UpdateActions();
        }

        public IEnumerable<ActionBase> Actions => controllers.Where(c => c.Active.ResultValue).SelectMany(c => c.Actions);

        public void SetTemplate(IFrameTemplate template)
        {
            Template = template;
            template?.SetView(View);
            if (template != null) Application?.OnCustomizeTemplate(this);
            TemplateChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dispose()
        {
            if (IsDisposed) return;
            foreach (ViewController controller in controllers.OfType<ViewController>()) controller.SetView(null);
            foreach (Controller controller in controllers) controller.Active.SetItemValue("Frame disposed", false);
            View?.Dispose();
            IsDisposed = true;
        }
    }

    public class Window : Frame
    {
        public Window(XafApplication application, TemplateContext context, IEnumerable<Controller> controllers, bool isMain, bool activateControllersImmediately)
            : base(application, context, controllers.ToArray())
        {
            // The activateControllersImmediately argument is ignored here. XAF uses it to decide
            // whether the window's controllers are activated as soon as the window is created.
            IsMain = isMain;
            foreach (WindowController controller in Controllers.OfType<WindowController>()) controller.UpdateFit();
        }

        public bool IsMain { get; }

        public event EventHandler Closed;

        public bool Close()
        {
            if (View != null && !View.Close()) return false;
            Closed?.Invoke(this, EventArgs.Empty);
            Dispose();
            return true;
        }
    }

    public class NestedFrame : Frame
    {
        public NestedFrame(XafApplication application, TemplateContext context, ViewItem viewItem, params Controller[] controllers)
            : base(application, context, controllers)
        {
            ViewItem = viewItem;
        }

        public ViewItem ViewItem { get; }
    }

    public class ShowViewParameters
    {
        public ShowViewParameters() { }
        public ShowViewParameters(View view) { CreatedView = view; }

        public View CreatedView { get; set; }
        public TargetWindow TargetWindow { get; set; }
        public TemplateContext Context { get; set; }
        public List<Controller> Controllers { get; } = new List<Controller>();
    }

    public class ShowViewSource
    {
        public ShowViewSource(Frame sourceFrame, ActionBase sourceAction)
        {
            SourceFrame = sourceFrame;
            SourceAction = sourceAction;
        }
        public Frame SourceFrame { get; }
        public ActionBase SourceAction { get; }
    }

    /// <summary>Shows views: in the source frame, or in a new (modal) window with the given controllers; the UI host shows the window.</summary>
    public class ShowViewStrategyBase
    {
        public ShowViewStrategyBase(XafApplication application) { Application = application; }

        public XafApplication Application { get; }
        public IList<Window> Windows { get; } = new List<Window>();

        public void ShowView(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            View view = parameters?.CreatedView;
            if (view == null) return;
            parameters.CreatedView = null;
            Frame source = showViewSource?.SourceFrame;
            if (parameters.TargetWindow == TargetWindow.Current && source != null && !(source is NestedFrame))
            {
                source.RegisterControllers(parameters.Controllers);
                source.SetView(view);
                ShowInFrame(source);
                return;
            }
            bool modal = parameters.TargetWindow == TargetWindow.NewModalWindow;
            TemplateContext context = parameters.Context != TemplateContext.Undefined ? parameters.Context : modal ? TemplateContext.PopupWindow : TemplateContext.View;
            Window window = Application.CreateWindow(context, parameters.Controllers, false);
            window.SetView(view);
            Windows.Add(window);
            window.Closed += (s, e) => Windows.Remove(window);
            ShowWindow(window, modal);
        }

        /// <summary>The UI host shows the window (a modal one as a dialog); the plain host keeps it open until it is closed.</summary>
        protected virtual void ShowWindow(Window window, bool modal)
        {
            window.View?.CreateControls();
        }

        protected virtual void ShowInFrame(Frame frame) { frame.View?.CreateControls(); }

        /// <summary>A passing message for the user; the UI host shows it, the plain host writes it to the trace.</summary>
        public virtual void ShowMessage(string message, InformationType type, int displayInterval, InformationPosition position)
        {
            // Only the type and the text reach the trace here; displayInterval and position are
            // ignored. XAF shows the message on screen for that interval at that position.
            System.Diagnostics.Trace.WriteLine(type + ": " + message);
        }
    }
}
