using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;

namespace PelriNo.Base.Win
{
    /// <summary>
    /// The Windows base of the program's Windows modules, on the program's base module; it registers
    /// nothing: its forms, controls and helpers are plain Windows Forms classes.
    /// </summary>
    public sealed class PelriNoWinModule : ModuleBase
    {
        public PelriNoWinModule()
        {
            RequiredModuleTypes.Add(typeof(PelriNo.Base.PelriNoModule));
        }

        protected override IEnumerable<Type> GetRegularTypes()
        {
            return Type.EmptyTypes;
        }

        protected override IEnumerable<Type> GetDeclaredExportedTypes()
        {
            return Type.EmptyTypes;
        }

        protected override IEnumerable<Type> GetDeclaredControllerTypes()
        {
            return Type.EmptyTypes;
        }
    }
}
