/*
 * Abstract base for a feature attached to a maintenance form; it holds the form given at
 * construction, and subclasses implement Register and Unregister.
 */
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Sys.Plugin.Common
{
    public abstract class MaintFormFeature : IController
    {
        private IMaintBaseForm _tranxForm;

        public abstract void Register();

        public abstract void Unregister();


        public MaintFormFeature(IMaintBaseForm tranxForm)
        {
            _tranxForm = tranxForm;
        }

        protected IMaintBaseForm TranxForm
        {
            get { return _tranxForm; }
        }
    }
}
