// Stand-in for the vendor's application framework (DevExpress.ExpressApp): a module, as the
// program's modules use it: required modules, exported types, controllers and database updaters.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp.Updating;

namespace DevExpress.ExpressApp
{
    public class ModuleBase : Component
    {
        public IList<Type> RequiredModuleTypes { get; } = new List<Type>();
        public IList<Type> AdditionalExportedTypes { get; } = new List<Type>();
        public XafApplication Application { get; private set; }

        public virtual void Setup(ApplicationModulesManager moduleManager) { }

        public virtual void Setup(XafApplication application)
        {
            Application = application;
        }

        /// <summary>The business objects the module brings: the declared ones and the additional ones.</summary>
        public IEnumerable<Type> GetExportedTypes() => GetDeclaredExportedTypes().Concat(AdditionalExportedTypes).Distinct().ToList();

        /// <summary>The controllers the module brings.</summary>
        public IEnumerable<Type> GetControllerTypes() => GetDeclaredControllerTypes().Distinct().ToList();

        /// <summary>By default the module assembly's persistent classes.</summary>
        protected virtual IEnumerable<Type> GetDeclaredExportedTypes() =>
            AssemblyTypes().Where(t => !t.IsAbstract && XafTypesInfo.Instance.FindTypeInfo(t).IsPersistent);

        /// <summary>By default the module assembly's controllers that can be created.</summary>
        protected virtual IEnumerable<Type> GetDeclaredControllerTypes() =>
            AssemblyTypes().Where(t => typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null);

        protected virtual IEnumerable<Type> GetRegularTypes() => AssemblyTypes();

        /// <summary>The module assembly's public types; none for the framework's own modules, which name what they bring.</summary>
        IEnumerable<Type> AssemblyTypes()
        {
            if (GetType().Assembly == typeof(ModuleBase).Assembly) return Type.EmptyTypes;
            try { return GetType().Assembly.GetExportedTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null && t.IsPublic); }
        }

        public virtual IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) => new ModuleUpdater[0];
    }

    /// <summary>The application's modules in load order (a module after the modules it requires), and what they bring.</summary>
    public class ApplicationModulesManager
    {
        public ApplicationModulesManager(IEnumerable<ModuleBase> modules) { Modules = modules.ToList(); }

        public IList<ModuleBase> Modules { get; }

        public IEnumerable<Type> ExportedTypes => Modules.SelectMany(m => m.GetExportedTypes()).Distinct().ToList();

        public IEnumerable<Type> ControllerTypes => Modules.SelectMany(m => m.GetControllerTypes()).Distinct().ToList();

        /// <summary>Orders the modules so that each follows those it requires, creating required modules not yet added.</summary>
        public static List<ModuleBase> Order(IEnumerable<ModuleBase> modules)
        {
            var ordered = new List<ModuleBase>();
            var given = modules.ToList();
            void Visit(ModuleBase module)
            {
                if (ordered.Contains(module)) return;
                foreach (Type required in module.RequiredModuleTypes.ToList())
                    Visit(ordered.Concat(given).FirstOrDefault(m => required.IsInstanceOfType(m)) ?? (ModuleBase)Activator.CreateInstance(required));
                if (!ordered.Contains(module)) ordered.Add(module);
            }
            foreach (ModuleBase module in given) Visit(module);
            return ordered;
        }
    }
}
