/*
 * Limits deletion of bills, debit notes and credit notes to records whose FromDocType is null, in
 * list and detail views alike. It does this by changing the frame's standard Delete action while
 * such a view is active and restoring it afterwards.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using System;
using System.Linq;

namespace PelriNo.AP.Controllers
{
    public class APDeleteObjectsViewController : ViewController
    {

        public const string TargetObjectsCriteria = "FromDocType Is Null";

        readonly Type[] targetTypes;

        public APDeleteObjectsViewController()
        {
            targetTypes = new Type[] {
                typeof(PelriNo.BO.AP.Bills),
                typeof(PelriNo.BO.AP.APDN),
                typeof(PelriNo.BO.AP.APCN)
            };

            TypeOfView = typeof(ObjectView);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            if (targetTypes.Contains(View.ObjectTypeInfo.Type))
            {
                var deleteObjectsViewController = Frame.GetController<DeleteObjectsViewController>();
                if (deleteObjectsViewController != null)
                {
                    // TrueForAll enables the action only when every selected object meets the
                    // criteria, so one record with FromDocType set disables Delete for the whole
                    // selection.
                    deleteObjectsViewController.DeleteAction.TargetObjectsCriteriaMode = TargetObjectsCriteriaMode.TrueForAll;
                    deleteObjectsViewController.DeleteAction.TargetObjectsCriteria = TargetObjectsCriteria;
                }
            }
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            if (targetTypes.Contains(View.ObjectTypeInfo.Type))
            {
                var deleteObjectsViewController = Frame.GetController<DeleteObjectsViewController>();
                if (deleteObjectsViewController != null)
                {
                    // The Delete action belongs to a controller that the frame shares with other
                    // views, so its default mode and empty criteria are put back here. Otherwise
                    // the restriction would carry over to other views shown in the same frame.
                    deleteObjectsViewController.DeleteAction.TargetObjectsCriteriaMode = TargetObjectsCriteriaMode.TrueAtLeastForOne;
                    deleteObjectsViewController.DeleteAction.TargetObjectsCriteria = string.Empty;
                }
            }
        }
    }
}
