/*
 * Restricts DevExpress's Clone action, in nested views of IDocBase documents, to cloning into the
 * view's own type. On activation it empties the clone action's list of target types. It then adds
 * one item for the current object type, named after that type and using its model image. In
 * starter-pack installations the clone action is deactivated under the key IsModuleEnabled.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Actions;
using PelriNo.Sys;


namespace PelriNo.Accounting.Controllers
{
    public class MyCloneObjectController : ViewController
    {
        public MyCloneObjectController()
        {
            TargetObjectType = typeof(PelriNo.BO.IDocBase);
            TargetViewNesting = Nesting.Nested;
        }
        protected override void OnActivated()
        {
            base.OnActivated();

            DevExpress.ExpressApp.CloneObject.CloneObjectViewController cloneObjectViewController = Frame.GetController<DevExpress.ExpressApp.CloneObject.CloneObjectViewController>();

            // If the frame has no clone controller, there is no action to adjust.
            if (cloneObjectViewController == null)
                return;

            ((ChoiceActionBase)cloneObjectViewController.CloneObjectAction).Items.Clear();
            // The item's data is the type itself, which the clone action uses as the type of the
            // new copy.
            DevExpress.ExpressApp.Actions.ChoiceActionItem overload = new ChoiceActionItem(View.ObjectTypeInfo.Name, View.ObjectTypeInfo.Type);
            overload.ImageName = Application.Model.BOModel[View.ObjectTypeInfo.FullName].ImageName;
            ((ChoiceActionBase)cloneObjectViewController.CloneObjectAction).Items.Add(overload);

            if (SysaVelModuleHelper.IsStarterPack())
                cloneObjectViewController.CloneObjectAction.Active.SetItemValue("IsModuleEnabled", false);
        }
    }
}
