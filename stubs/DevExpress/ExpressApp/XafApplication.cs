// Stand-in for the vendor's application framework (DevExpress.ExpressApp): the application that
// loads the program's modules. Written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.ExpressApp
{
    public abstract class XafApplication : Component
    {
        public string ApplicationName { get; set; }
        public string Title { get; set; }
        public string ConnectionString { get; set; }
        public IList<ModuleBase> Modules { get; } = new List<ModuleBase>();

        /// <summary>Adds the modules that the added ones require (before them), then sets each up once.</summary>
        public virtual void Setup()
        {
            var ordered = new List<ModuleBase>();
            void Visit(ModuleBase module)
            {
                if (ordered.Contains(module)) return;
                foreach (Type required in module.RequiredModuleTypes)
                    Visit(ordered.Concat(Modules).FirstOrDefault(m => m.GetType() == required)
                        ?? (ModuleBase)Activator.CreateInstance(required));
                ordered.Add(module);
            }
            foreach (ModuleBase module in Modules.ToList()) Visit(module);
            Modules.Clear();
            foreach (ModuleBase module in ordered) { Modules.Add(module); module.Setup(this); }
        }
    }
}
