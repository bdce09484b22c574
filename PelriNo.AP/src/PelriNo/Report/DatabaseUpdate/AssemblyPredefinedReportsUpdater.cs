using System;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;

namespace PelriNo.Report.DatabaseUpdate
{
    /// <summary>
    /// Registers the predefined reports of the application's report modules that the given
    /// assembly holds.
    /// </summary>
    public class AssemblyPredefinedReportsUpdater : PredefinedReportsUpdater
    {
        public AssemblyPredefinedReportsUpdater(XafApplication application, IObjectSpace objectSpace, Version currentDBVersion, Assembly assembly)
            : base(application, objectSpace, currentDBVersion)
        {
            foreach (IModuleReports module in application.Modules.OfType<IModuleReports>().Where(o => o.GetType().Assembly == assembly))
                module.AddPredefinedReports(this);
        }
    }
}
