/*
 * Each time a bill in a detail view is saved, stores whether it was marked as received as a system
 * setting, so the setting reflects the most recent bill save. The value is written through the
 * session of the object space being committed.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.Purchase;
using PelriNo.BO.SharedPart;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Sys;

namespace PelriNo.AP.Controllers
{
    public class MarkAsReceivedController : ViewController<DetailView>
    {
        public MarkAsReceivedController()
        {
            TargetObjectType = typeof(Bills);
        }
        protected override void OnActivated()
        {
            View.ObjectSpace.Committing += ObjectSpace_Committing;
            base.OnActivated();
        }
        protected override void OnDeactivated()
        {
            View.ObjectSpace.Committing -= ObjectSpace_Committing;
            base.OnDeactivated();
        }
        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            // The sender is cast to XPObjectSpace, so this handler needs an XPO-based object
            // space. It does nothing when the view's object is not a Bills instance.
            XPObjectSpace os = (XPObjectSpace)sender;
            Bills curObj = View.CurrentObject as Bills;
            if (curObj != null)
            {
                // MarkAsReceived is stored when the bill is marked received, and DoNotMarkAsReceived
                // otherwise, under the key "MarkAsReceivedLastSave".
                if (curObj.IsReceived)
                    SystemData.SetSystemData(os.Session, "MarkAsReceivedLastSave", MarkAsReceivedStrategy.MarkAsReceived, true);
                else
                    SystemData.SetSystemData(os.Session, "MarkAsReceivedLastSave", MarkAsReceivedStrategy.DoNotMarkAsReceived, true);
            }
        }
    }
}
