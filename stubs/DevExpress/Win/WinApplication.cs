// Stand-in for the vendor's Windows application host (DevExpress.ExpressApp.Win): the main window
// with navigation built from the exported classes' NavigationItem, each view shown in a plain
// window with a toolbar of its frame's active actions, popup windows with OK and Cancel, and
// errors shown in a message box. Written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp.Win
{
    public class WinApplication : XafApplication
    {
        /// <summary>Shows the main window and runs until it is closed.</summary>
        public virtual void Start()
        {
            if (!IsSetupComplete) Setup();
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            System.Windows.Forms.Application.ThreadException += (s, e) => HandleException(e.Exception);
            MainWindow = CreateWindow(TemplateContext.ApplicationWindow, null, true);
            var form = new FrameTemplate(this, MainWindow) { Text = Title ?? ApplicationName, Width = 1100, Height = 720 };
            form.AddNavigation(NavigationItems());
            SetTemplate(MainWindow, form);
            System.Windows.Forms.Application.Run(form);
        }

        /// <summary>The exported classes shown in navigation, by their NavigationItem group.</summary>
        IEnumerable<IGrouping<string, Type>> NavigationItems() =>
            ModulesManager.ExportedTypes
                .Select(t => new { Type = t, Group = t.GetCustomAttributes(typeof(NavigationItemAttribute), true).OfType<NavigationItemAttribute>().FirstOrDefault()?.GroupName })
                .Where(t => !string.IsNullOrEmpty(t.Group))
                .OrderBy(t => t.Group).ThenBy(t => t.Type.Name)
                .GroupBy(t => t.Group, t => t.Type);

        /// <summary>Opens a class's navigation item in the main window: the view its list view shortcut gives
        /// (a module's handler first), nothing more where the handler showed a form itself; a non-persistent
        /// class that no handler opens has nothing to list, so its item opens a new object's detail view.</summary>
        internal void ShowNavigationItem(Type type)
        {
            View view = ProcessShortcut(new ViewShortcut(GetListViewId(type), null));
            if (view is ListView && !view.ObjectTypeInfo.IsPersistent) view = ProcessShortcut(new ViewShortcut(GetDetailViewId(type), null));
            if (view != null) MainWindow.SetView(view);
        }

        public void StartSplash() => Cursor.Current = Cursors.WaitCursor;
        public void StopSplash() => Cursor.Current = Cursors.Default;

        /// <summary>Shows an error to the user: a message the program meant for the user as it is, any other with its kind.</summary>
        public virtual void HandleException(Exception exception)
        {
            while (exception is TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
            if (IgnoredExceptions.Any(t => t.IsInstanceOfType(exception))) return;
            bool forUser = exception is UserFriendlyException || exception.GetType().Name == "ValidationException";
            MessageBox.Show(forUser ? exception.Message : exception.GetType().Name + ": " + exception.Message, Title ?? ApplicationName,
                MessageBoxButtons.OK, forUser ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
        }

        public override Window CreateWindow(TemplateContext context, ICollection<Controller> controllers, bool isMain)
        {
            List<Controller> all = CreateControllers();
            if (controllers != null) all.AddRange(controllers);
            return new WinWindow(this, context, all, isMain, true);
        }

        /// <summary>Gives a window its form and lets the modules customize it (CustomizeTemplate).</summary>
        internal void SetTemplate(Window window, FrameTemplate form)
        {
            window.SetTemplate(form);
            var handler = typeof(XafApplication).GetField(nameof(CustomizeTemplate), BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this) as EventHandler<CustomizeTemplateEventArgs>;
            handler?.Invoke(this, new CustomizeTemplateEventArgs(window, window.Context));
        }

        protected override ShowViewStrategyBase CreateShowViewStrategy() => new WinShowViewStrategy(this);

        public override DetailView CreateDetailView(IObjectSpace objectSpace, IModelDetailView modelDetailView, bool isRoot, object obj) =>
            new WinDetailView(modelDetailView, objectSpace, obj, this, isRoot);

        public override ListEditor CreateListEditor(IModelListView modelListView, ListView listView)
        {
            Type type = modelListView?.ModelClass?.TypeInfo?.Type ?? listView?.ObjectTypeInfo?.Type;
            if (type != null && typeof(DevExpress.Persistent.Base.General.ITreeNode).IsAssignableFrom(type))
                return new DevExpress.ExpressApp.TreeListEditors.Win.TreeListEditor(modelListView);
            return new GridListEditor(modelListView);
        }

        /// <summary>The project's editor named by the item's alias, else a collection's list, else an editor for the member's type.</summary>
        public override PropertyEditor CreatePropertyEditor(IModelMemberViewItem item, Type objectType)
        {
            PropertyEditor editor = base.CreatePropertyEditor(item, objectType);
            return editor.GetType() == typeof(PropertyEditor) ? new DefaultPropertyEditor(objectType, item) : editor;
        }
    }

    /// <summary>A window of the Windows host.</summary>
    public class WinWindow : Window
    {
        public WinWindow(XafApplication application, TemplateContext context, IEnumerable<Controller> controllers, bool isMain, bool activateControllersImmediately)
            : base(application, context, controllers, isMain, activateControllersImmediately) { }

        public Form Form => Template as Form;
    }

    /// <summary>Shows a window as a form (a modal one as a dialog) and messages as message boxes.</summary>
    public class WinShowViewStrategy : ShowViewStrategyBase
    {
        public WinShowViewStrategy(XafApplication application) : base(application) { }

        protected override void ShowWindow(Window window, bool modal)
        {
            var application = (WinApplication)Application;
            var form = new FrameTemplate(application, window) { Width = modal ? 640 : 820, Height = modal ? 480 : 600 };
            application.SetTemplate(window, form);
            Form owner = (application.MainWindow as WinWindow)?.Form;
            window.Closed += (s, e) => (owner as FrameTemplate)?.RefreshList();
            if (modal) form.ShowDialog(owner);
            else form.Show(owner);
        }

        public override void ShowMessage(string message, InformationType type, int displayInterval, InformationPosition position)
        {
            base.ShowMessage(message, type, displayInterval, position);
            MessageBox.Show(message, Application.Title ?? Application.ApplicationName, MessageBoxButtons.OK,
                type == InformationType.Error ? MessageBoxIcon.Error : type == InformationType.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }
    }
}
