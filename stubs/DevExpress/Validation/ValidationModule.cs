// Stand-in for the vendor's validation module (DevExpress.ExpressApp.Validation): the module that
// the program's modules require; it brings no types of its own. The object space checks the rules
// on commit through Validator.RuleSet.
using System;
using System.Collections.Generic;

namespace DevExpress.ExpressApp.Validation
{
    public sealed class ValidationModule : ModuleBase
    {
        protected override IEnumerable<Type> GetDeclaredExportedTypes() => Type.EmptyTypes;
        protected override IEnumerable<Type> GetDeclaredControllerTypes() => Type.EmptyTypes;
    }
}
