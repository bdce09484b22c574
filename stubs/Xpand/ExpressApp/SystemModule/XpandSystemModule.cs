// Stand-in for eXpand's system module (Xpand.ExpressApp.SystemModule): a module that the
// program's modules require; it adds nothing of its own.
using DevExpress.ExpressApp;

namespace Xpand.ExpressApp.SystemModule
{
    public sealed class XpandSystemModule : ModuleBase { }
}
