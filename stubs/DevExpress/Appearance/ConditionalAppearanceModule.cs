// Stand-in for the vendor's conditional appearance (DevExpress.ExpressApp.ConditionalAppearance):
// the module that the program's modules require; it brings the AppearanceController only.
using System;
using System.Collections.Generic;

namespace DevExpress.ExpressApp.ConditionalAppearance
{
    public sealed class ConditionalAppearanceModule : ModuleBase
    {
        protected override IEnumerable<Type> GetDeclaredExportedTypes() => Type.EmptyTypes;
        protected override IEnumerable<Type> GetDeclaredControllerTypes() => new[] { typeof(AppearanceController) };
    }
}
