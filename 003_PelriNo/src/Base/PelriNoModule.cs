using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Helpers;

namespace PelriNo.Base
{
    /// <summary>
    /// The base module the other modules require: it exports the business objects of this library
    /// (its persistent classes and domain components), brings the validation and appearance
    /// modules their rules need, hands out what the running program knows through GlobalData,
    /// and lets the calculators follow the changes made in every object space.
    /// </summary>
    public sealed class PelriNoModule : ModuleBase
    {
        public PelriNoModule()
        {
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Validation.ValidationModule));
            RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.ConditionalAppearance.ConditionalAppearanceModule));
        }

        protected override IEnumerable<Type> GetDeclaredExportedTypes()
        {
            return typeof(PelriNoModule).Assembly.GetTypes()
                .Where(t => t.IsClass && t.IsPublic && !t.IsGenericTypeDefinition
                    && (typeof(XPBaseObject).IsAssignableFrom(t) || t.IsDefined(typeof(DomainComponentAttribute), false)))
                .ToArray();
        }

        public override void Setup(XafApplication application)
        {
            base.Setup(application);
            GlobalData.Instance = new GlobalDataProvider(application) { CompanyRegInfo = new CompanyRegInfo() };
            // Report layouts are kept as the program's own report data.
            DevExpress.ExpressApp.ReportsV2.ReportDataProvider.ReportsStorage = new PelriNo.Report.Core.SYSAVELReportsStorage { ReportDataType = typeof(PelriNo.BO.Report.SysaVelReportData) };
            var notifier = new CalculatedValueNotifier(GetDeclaredExportedTypes());
            application.ObjectSpaceCreated += (sender, e) => notifier.Attach(e.ObjectSpace);
        }
    }
}
