using DevExpress.XtraLayout;
using PelriNo.Components;
using SYSAVEL.ERP.Sys.Plugin.Events;

namespace SYSAVEL.ERP.Win.Forms.GL.Forms
{
    /// <summary>
    /// Base of the general ledger forms: the layout, feature group and data control that plug-ins
    /// work on, and the form events dispatched to them.
    /// </summary>
    public class GLBaseForm : SysaVelBaseForm
    {
        public LayoutControl LayoutController { get; set; }

        public LayoutControlGroup FeatureGroup { get; set; }

        public object DataControl { get; set; }

        protected void DispatchFormObjectEvent(FormEventType eventType, LayoutControlGroup featureGroup, object dataSource)
        {
            EventDispatchers.FormEventHandler?.Invoke(this, new FormObjectEventArgs(eventType, dataSource, featureGroup));
        }
    }
}
