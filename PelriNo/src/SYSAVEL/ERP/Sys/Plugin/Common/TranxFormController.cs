/*
 * Abstract base for transaction-form controllers; the form is set through a property, and
 * subclasses implement registration and event suspension.
 */
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Sys.Plugin.Common
{
    public abstract class TranxFormController : IController
    {
        public ITransactionBaseForm TranxForm { get; set; }

        public abstract void Register();
        public abstract void Unregister();
        public abstract void SuspendEvents(bool suspend);

    }
}
