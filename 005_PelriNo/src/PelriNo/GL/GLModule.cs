using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using PelriNo.GL.BO;

namespace PelriNo.GL
{
    /// <summary>
    /// The general ledger part's own objects; its controllers are bases that the Windows module
    /// completes and registers.
    /// </summary>
    public sealed class GLModule : ModuleBase
    {
        protected override IEnumerable<Type> GetDeclaredExportedTypes()
        {
            return new Type[] { typeof(BankRecon), typeof(BankReconDataItem) };
        }
    }
}
