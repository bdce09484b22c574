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

        public override IEnumerable<DevExpress.ExpressApp.Updating.ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB)
        {
            return new DevExpress.ExpressApp.Updating.ModuleUpdater[] { new DatabaseUpdate.Updater(objectSpace, versionFromDB) };
        }

        /// <summary>A member that a licensed module offers (SysaVelModule1/2/3Member) is not offered while that module is not licensed.</summary>
        public override void Setup(ApplicationModulesManager moduleManager)
        {
            base.Setup(moduleManager);
            foreach (Type type in moduleManager.ExportedTypes)
                foreach (IMemberInfo member in XafTypesInfo.Instance.FindTypeInfo(type).Members)
                    if (member.IsVisible && !IsLicensed(member)) member.AddAttribute(new System.ComponentModel.BrowsableAttribute(false));
        }

        static bool IsLicensed(IMemberInfo member)
        {
            SysaVelModule1MemberAttribute module1 = member.FindAttribute<SysaVelModule1MemberAttribute>();
            SysaVelModule2MemberAttribute module2 = member.FindAttribute<SysaVelModule2MemberAttribute>();
            SysaVelModule3MemberAttribute module3 = member.FindAttribute<SysaVelModule3MemberAttribute>();
            return (module1 == null || SysaVelModuleHelper.IsModuleEnabled(module1.Module))
                && (module2 == null || SysaVelModuleHelper.IsModuleEnabled(module2.Module))
                && (module3 == null || SysaVelModuleHelper.IsModuleEnabled(module3.Module));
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
