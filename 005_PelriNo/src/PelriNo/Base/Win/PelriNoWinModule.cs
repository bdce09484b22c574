using DevExpress.ExpressApp;

namespace PelriNo.Base.Win
{
    /// <summary>
    /// The Windows base of the program's Windows modules, on the program's base module; its forms,
    /// controls and helpers are plain Windows Forms classes that need no registration.
    /// </summary>
    public sealed class PelriNoWinModule : ModuleBase
    {
        public PelriNoWinModule()
        {
            RequiredModuleTypes.Add(typeof(PelriNo.Base.PelriNoModule));
        }
    }
}
