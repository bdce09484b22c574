/*
 * Changes how new APRefund rows are made in a nested list view whose collection is an association
 * property. For applications that implement ISysaVelApplication, it hooks the standard New action
 * so the object is created in the list's own object space, added straight to the property
 * collection and not opened in a detail view. Handlers are attached on activation and removed on
 * deactivation.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Utils.Win;
using PelriNo.BO.AP;
using PelriNo.Sys.Interfaces;

namespace PelriNo.AP.Controllers
{
    public class CreditorDepositRefundListViewController : ViewController<ListView>
    {
        public CreditorDepositRefundListViewController()
        {
            TargetObjectType = typeof(APRefund);
            TargetViewNesting = Nesting.Nested;
        }
        protected override void OnDeactivated()
        {
            if (Application is ISysaVelApplication)
            {
                NewObjectViewController newObjectController = Frame.GetController<NewObjectViewController>();
                if (newObjectController != null)
                {
                    // Removing a handler that was never added, as when the collection is not an
                    // association, does nothing, so no matching association check is needed here.
                    newObjectController.CustomAddObjectToCollection -= newObjectController_CustomAddObjectToCollection;
                    newObjectController.ObjectCreating -= newObjectController_ObjectCreating;
                }

            }
            base.OnDeactivated();
        }

        protected override void OnActivated()
        {
            if (Application is ISysaVelApplication)
            {
                NewObjectViewController newObjectController = Frame.GetController<NewObjectViewController>();
                if (newObjectController != null && View.CollectionSource is PropertyCollectionSource)
                {
                    PropertyCollectionSource collectionSource = View.CollectionSource as PropertyCollectionSource;
                    // Only association-backed collections get this handling; other property
                    // collections keep the default New behaviour.
                    if (collectionSource.MemberInfo.IsAssociation)
                    {
                        newObjectController.CustomAddObjectToCollection += newObjectController_CustomAddObjectToCollection;
                        newObjectController.ObjectCreating += newObjectController_ObjectCreating;
                    }
                }
            }
            base.OnActivated();
        }
        private void newObjectController_CustomAddObjectToCollection(object sender, ProcessNewObjectEventArgs e)
        {
            PropertyCollectionSource collectionSource = View.CollectionSource as PropertyCollectionSource;
            collectionSource.Add(e.NewObject);
            // Handled stops the default controller from adding the same object to the collection a
            // second time.
            e.Handled = true;
        }

        private void newObjectController_ObjectCreating(object sender, ObjectCreatingEventArgs e)
        {
            // The object is created in the object space the collection source uses, so it lives
            // alongside the collection it is added to; no detail view is opened for it.
            e.NewObject = View.CollectionSource.ObjectSpace.CreateObject(e.ObjectType);
            e.ShowDetailView = false;
        }
    }
}
