using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;

namespace PelriNo.AP.DatabaseUpdate
{
    /// <summary>
    /// Base of the module's version-gated schema and data updaters.
    /// </summary>
    public class SYSAVELModuleUpdater : ModuleUpdater
    {
        public SYSAVELModuleUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }
    }
}
