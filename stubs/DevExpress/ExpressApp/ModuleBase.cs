// Stand-in for the vendor's application framework (DevExpress.ExpressApp): a module, as the
// program's modules use it. Written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.ExpressApp
{
    public class ModuleBase : Component
    {
        public IList<Type> RequiredModuleTypes { get; } = new List<Type>();
        public IList<Type> AdditionalExportedTypes { get; } = new List<Type>();
        public XafApplication Application { get; private set; }

        public virtual void Setup(XafApplication application)
        {
            Application = application;
        }
    }
}
