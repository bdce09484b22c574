// Stand-in for the vendor's application framework (DevExpress.ExpressApp): the application that
// loads the modules, updates the database, creates object spaces, views, frames and controllers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Updating;

namespace DevExpress.ExpressApp
{
    public abstract class XafApplication : Component
    {
        readonly List<Type> controllerTypes = new List<Type>();
        readonly ModelApplication model = new ModelApplication();
        ShowViewStrategyBase showViewStrategy;

        public string ApplicationName { get; set; }
        public string Title { get; set; }
        public string ConnectionString { get; set; }
        public IList<ModuleBase> Modules { get; } = new List<ModuleBase>();
        public ApplicationModulesManager ModulesManager { get; private set; }
        public IList<Type> IgnoredExceptions { get; } = new List<Type>();
        public IObjectSpaceProvider ObjectSpaceProvider { get; set; }
        public IModelApplication Model => model;
        public ITypesInfo TypesInfo => XafTypesInfo.Instance;
        public Window MainWindow { get; protected set; }
        public bool IsSetupComplete { get; private set; }

        public ShowViewStrategyBase ShowViewStrategy
        {
            get => showViewStrategy ?? (showViewStrategy = CreateShowViewStrategy());
            set => showViewStrategy = value;
        }

        public event EventHandler<CustomProcessShortcutEventArgs> CustomProcessShortcut;
        public event EventHandler<CustomizeTemplateEventArgs> CustomizeTemplate;
        public event EventHandler<ObjectSpaceCreatedEventArgs> ObjectSpaceCreated;
        public event EventHandler SetupComplete;

        /// <summary>Adds the modules that the added ones require (before them), sets each up once,
        /// and collects their exported types and controller types.</summary>
        public virtual void Setup()
        {
            List<ModuleBase> ordered = ApplicationModulesManager.Order(new ModuleBase[] { new SystemModule.SystemModule() }.Where(s => !Modules.Any(m => m is SystemModule.SystemModule)).Concat(Modules));
            Modules.Clear();
            foreach (ModuleBase module in ordered) Modules.Add(module);
            ModulesManager = new ApplicationModulesManager(ordered);
            foreach (ModuleBase module in ordered) module.Setup(ModulesManager);
            foreach (ModuleBase module in ordered) module.Setup(this);
            foreach (Type type in ModulesManager.ExportedTypes) XafTypesInfo.RegisterEntity(type);
            controllerTypes.Clear();
            controllerTypes.AddRange(ModulesManager.ControllerTypes);
            model.Title = Title;
            // The default provider here ignores ConnectionString and keeps all data in an
            // in-memory store, while the framework's application connects to the database that the
            // connection string names.
            if (ObjectSpaceProvider == null) ObjectSpaceProvider = CreateDefaultObjectSpaceProvider();
            ReportsV2.ReportDataProvider.ReportObjectSpaceProvider = new ReportsV2.ReportObjectSpaceProvider(ObjectSpaceProvider);
            IsSetupComplete = true;
            SetupComplete?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<Type> ControllerTypes => controllerTypes;

        /// <summary>The object space provider used when none is set; the object layer's in-memory store by default.</summary>
        protected virtual IObjectSpaceProvider CreateDefaultObjectSpaceProvider() => Xpo.XPObjectSpaceProvider.CreateInMemory(ConnectionString);

        protected virtual ShowViewStrategyBase CreateShowViewStrategy() => new ShowViewStrategyBase(this);

        /// <summary>Runs every module's updaters on the database: all before-schema steps, the schema, then all after-schema steps.</summary>
        public virtual void UpdateDatabase()
        {
            if (!IsSetupComplete) Setup();
            using (IObjectSpace objectSpace = ObjectSpaceProvider.CreateUpdatingObjectSpace(true))
            {
                Version versionFromDB = new Version(0, 0, 0, 0);
                List<ModuleUpdater> updaters = Modules.SelectMany(m => m.GetModuleUpdaters(objectSpace, versionFromDB) ?? new ModuleUpdater[0]).Where(u => u != null).ToList();
                foreach (ModuleUpdater updater in updaters) updater.UpdateDatabaseBeforeUpdateSchema();
                ObjectSpaceProvider.UpdateSchema(ModulesManager.ExportedTypes);
                foreach (ModuleUpdater updater in updaters)
                {
                    updater.UpdateDatabaseAfterUpdateSchema();
                    objectSpace.CommitChanges();
                }
            }
        }

        public IObjectSpace CreateObjectSpace()
        {
            IObjectSpace objectSpace = ObjectSpaceProvider.CreateObjectSpace();
            ObjectSpaceCreated?.Invoke(this, new ObjectSpaceCreatedEventArgs(objectSpace));
            return objectSpace;
        }

        /// <summary>
        /// In this stub objectType is ignored, so every type gets an object space from the single
        /// ObjectSpaceProvider; the framework picks, among its registered providers, the one that
        /// handles the type.
        /// </summary>
        public IObjectSpace CreateObjectSpace(Type objectType) => CreateObjectSpace();

        public T CreateController<T>() where T : Controller, new()
        {
            var controller = new T();
            controller.Application = this;
            return controller;
        }

        /// <summary>One new instance of each controller type the modules bring.</summary>
        public virtual List<Controller> CreateControllers()
        {
            var controllers = new List<Controller>();
            foreach (Type type in controllerTypes)
            {
                var controller = (Controller)Activator.CreateInstance(type);
                controller.Application = this;
                controllers.Add(controller);
            }
            return controllers;
        }

        public virtual Window CreateWindow(TemplateContext context, ICollection<Controller> controllers, bool isMain)
        {
            var all = CreateControllers();
            if (controllers != null) all.AddRange(controllers);
            return new Window(this, context, all, isMain, true);
        }

        public virtual NestedFrame CreateNestedFrame(ViewItem viewItem) => new NestedFrame(this, TemplateContext.NestedFrame, viewItem, CreateControllers().ToArray());

        public string GetDetailViewId(Type type) => ModelApplication.DetailViewId(type);
        public string GetListViewId(Type type) => ModelApplication.ListViewId(type);
        public string FindListViewId(Type type) => type == null ? null : GetListViewId(type);
        public string FindDetailViewId(Type type) => type == null ? null : GetDetailViewId(type);
        public IModelView FindModelView(string viewId) => Model.Views[viewId];

        IModelDetailView DetailModel(Type type) => model.GetView(GetDetailViewId(type), type, false);

        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj) => CreateDetailView(objectSpace, obj, true);

        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj, bool isRoot) =>
            CreateDetailView(objectSpace, DetailModel(obj.GetType()), isRoot, obj);

        public DetailView CreateDetailView(IObjectSpace objectSpace, string detailViewId, bool isRoot, object obj) =>
            CreateDetailView(objectSpace, (IModelDetailView)FindModelView(detailViewId) ?? DetailModel(obj.GetType()), isRoot, obj);

        public virtual DetailView CreateDetailView(IObjectSpace objectSpace, IModelDetailView modelDetailView, bool isRoot, object obj) =>
            new DetailView(modelDetailView, objectSpace, obj, this, isRoot);

        public ListView CreateListView(IObjectSpace objectSpace, Type objectType, bool isRoot)
        {
            string id = GetListViewId(objectType);
            return CreateListView(id, CreateCollectionSource(objectSpace, objectType, id), isRoot);
        }

        public virtual ListView CreateListView(string listViewId, CollectionSourceBase collectionSource, bool isRoot)
        {
            Type type = collectionSource.ObjectTypeInfo.Type;
            IModelListView modelListView = (IModelListView)FindModelView(listViewId) ?? model.GetView(listViewId ?? GetListViewId(type), type, true);
            return new ListView(modelListView, collectionSource, this, isRoot);
        }

        public CollectionSourceBase CreateCollectionSource(IObjectSpace objectSpace, Type objectType, string listViewId) =>
            new CollectionSource(objectSpace, objectType);

        /// <summary>The editor for a detail view's item: the project's editor named by the item's alias, else a collection's list editor, else a plain one.</summary>
        public virtual PropertyEditor CreatePropertyEditor(IModelMemberViewItem item, Type objectType)
        {
            Type editorType = EditorTypes.Find(item, objectType);
            if (editorType != null) return (PropertyEditor)Activator.CreateInstance(editorType, objectType, item);
            if (item.MemberInfo != null && item.MemberInfo.IsList) return new ListPropertyEditor(objectType, item);
            return new PropertyEditor(objectType, item);
        }

        /// <summary>The list editor of a list view; the UI host creates a grid.</summary>
        public virtual ListEditor CreateListEditor(IModelListView modelListView, ListView listView) => new ColumnsListEditor(modelListView);

        /// <summary>Opens the view a shortcut names: a module's handler first, else a list or detail view of the exported class it names.</summary>
        public View ProcessShortcut(ViewShortcut shortcut)
        {
            var args = new CustomProcessShortcutEventArgs(shortcut);
            CustomProcessShortcut?.Invoke(this, args);
            if (args.Handled) return args.View;
            // This stub recognizes only the default list and detail view ids of the modules'
            // exported types, so a shortcut to any other view id, such as a custom view of the
            // model, gives null; the framework looks the id up among the model's views.
            ITypeInfo typeInfo = ModulesManager.ExportedTypes.Select(XafTypesInfo.Instance.FindTypeInfo).FirstOrDefault(t =>
                shortcut.ViewId == GetListViewId(t.Type) || shortcut.ViewId == GetDetailViewId(t.Type));
            if (typeInfo == null) return null;
            IObjectSpace objectSpace = CreateObjectSpace();
            if (shortcut.ViewId == GetListViewId(typeInfo.Type)) return CreateListView(objectSpace, typeInfo.Type, true);
            object obj = string.IsNullOrEmpty(shortcut.ObjectKey) ? objectSpace.CreateObject(typeInfo.Type) : objectSpace.GetObjectByKey(typeInfo.Type, objectSpace.GetObjectKey(typeInfo.Type, shortcut.ObjectKey));
            return CreateDetailView(objectSpace, obj, true);
        }

        /// <summary>Lets handlers customize a frame's template once the UI host has set it.</summary>
        internal void OnCustomizeTemplate(Frame frame) => CustomizeTemplate?.Invoke(this, new CustomizeTemplateEventArgs(frame, frame.Context));

        /// <summary>Reports progress of a long step; the UI host shows it.</summary>
        public virtual void UpdateStatus(string context, string title, string message) { }
    }

    public class CustomProcessShortcutEventArgs : HandledEventArgs
    {
        public CustomProcessShortcutEventArgs(ViewShortcut shortcut) { Shortcut = shortcut; }
        public ViewShortcut Shortcut { get; }
        public View View { get; set; }
    }

    public class CustomizeTemplateEventArgs : EventArgs
    {
        public CustomizeTemplateEventArgs(Frame frame, TemplateContext context) { Frame = frame; Context = context; }
        public Frame Frame { get; }
        public TemplateContext Context { get; }
        public Templates.IFrameTemplate Template => Frame.Template;
    }

    public class ObjectSpaceCreatedEventArgs : EventArgs
    {
        public ObjectSpaceCreatedEventArgs(IObjectSpace objectSpace) { ObjectSpace = objectSpace; }
        public IObjectSpace ObjectSpace { get; }
    }

    public enum ReadByNonExistentKeyMode { ThrowException, Ignore }

    /// <summary>A link to a view: its id, an object key and further named values.</summary>
    public class ViewShortcut : Dictionary<string, string>
    {
        public ViewShortcut(string viewId, string objectKey)
        {
            ViewId = viewId;
            ObjectKey = objectKey;
        }

        public string ViewId { get; set; }
        public string ObjectKey { get; set; }
        public ReadByNonExistentKeyMode ReadByNonExistentKeyMode { get; set; }

        public new string this[string key]
        {
            get
            {
                if (TryGetValue(key, out string value)) return value;
                if (ReadByNonExistentKeyMode == ReadByNonExistentKeyMode.Ignore) return null;
                throw new KeyNotFoundException(key);
            }
            set => base[key] = value;
        }
    }

    /// <summary>The project's property editors by the alias of their PropertyEditor attribute, else the default editor of the member's type.</summary>
    static class EditorTypes
    {
        static Dictionary<string, Type> byAlias;
        static Dictionary<Type, Type> byDefault;

        internal static Type Find(IModelMemberViewItem item, Type objectType)
        {
            if (byAlias == null)
            {
                var found = new Dictionary<string, Type>();
                var defaults = new Dictionary<Type, Type>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type type in types.Where(t => typeof(PropertyEditor).IsAssignableFrom(t) && !t.IsAbstract))
                        foreach (PropertyEditorAttribute attribute in type.GetCustomAttributes(typeof(PropertyEditorAttribute), false))
                            if (attribute.Alias != null) found[attribute.Alias] = type;
                            else if (attribute.IsDefaultEditor) defaults[attribute.PropertyType] = type;
                }
                byAlias = found;
                byDefault = defaults;
            }
            if (string.IsNullOrEmpty(item.PropertyEditorType))
                return item.MemberInfo != null && byDefault.TryGetValue(item.MemberInfo.MemberType, out Type byType) ? byType : null;
            return byAlias.TryGetValue(item.PropertyEditorType, out Type editor) ? editor : null;
        }
    }
}
