/*
 * Customises XAF cloning for APPayment objects by handling the frame's
 * CloneObjectViewController.CustomCloneObject event. The handler is attached in OnActivated and
 * detached in OnDeactivated, so each subscription is paired with its removal. Sources of any other
 * type are left to the default clone logic, because ClonedObject is not set for them.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.CloneObject;
using DevExpress.Persistent.Base;
using PelriNo.BO.AP;

namespace PelriNo.AP.Controllers
{
    public class PaymentCustomCloneController : ViewController
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            CloneObjectViewController cloneController = Frame.GetController<CloneObjectViewController>();
            if (cloneController != null)
            {
                cloneController.CustomCloneObject += CloneObjectViewController_CustomCloneObject;
            }
        }

        private void CloneObjectViewController_CustomCloneObject(object sender, CustomCloneObjectEventArgs e)
        {
            if (e.SourceObject is APPayment)
            {
                Cloner cloner = new Cloner();
                //Prepare the destination objectspace
                e.TargetObjectSpace = e.CreateDefaultTargetObjectSpace();
                APPayment sourcePayment = (APPayment)e.TargetObjectSpace.GetObject(e.SourceObject);
                e.ClonedObject = cloner.CloneTo(sourcePayment, typeof(APPayment));
            }
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            CloneObjectViewController cloneController = Frame.GetController<CloneObjectViewController>();
            if (cloneController != null)
                cloneController.CustomCloneObject -= CloneObjectViewController_CustomCloneObject;
        }
    }
}
