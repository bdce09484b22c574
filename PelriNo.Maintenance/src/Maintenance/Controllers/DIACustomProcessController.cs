/*
 * Adds an action to the DefaultInterfaceAccounts list view that opens the selected row in a modal
 * detail view backed by a separate object space. The edit right is checked first, and only when it
 * is granted does the dialog open in edit mode. Accepting the dialog commits the separate object
 * space and then refreshes the list's own object space so the grid shows the saved values.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Util;
using PelriNo.Sys;
using PelriNo.BO.Maint;

namespace PelriNo.Maintenance.Controllers
{
    public class DIACustomProcessController : ViewController<ListView>
    {
        private DevExpress.ExpressApp.Actions.SimpleAction _EditDIAAccountAction;

        public DIACustomProcessController()
        {
            TargetObjectType = typeof(BO.Maint.DefaultInterfaceAccounts);
            _EditDIAAccountAction = new DevExpress.ExpressApp.Actions.SimpleAction(this, "EditDIAAccount", "DIAModification");
            _EditDIAAccountAction.Execute += EditDIAAccountAction_Execute;
        }

    
        private void EditDIAAccountAction_Execute(object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e)
        {
            BO.Maint.DefaultInterfaceAccounts dia = View.CurrentObject as BO.Maint.DefaultInterfaceAccounts;
            DetailView detailView = null;
            if (dia != null)
            {
                IObjectSpace objSpace = Application.CreateObjectSpace();
                bool canEdit = false;
                // GetObject loads the same record into the new object space, so edits stay out of
                // the list's object space until Accepting commits them.
                BO.Maint.DefaultInterfaceAccounts updateDia = objSpace.GetObject<BO.Maint.DefaultInterfaceAccounts>(dia);
                // When this check fails, ViewEditMode is left as CreateDetailView set it.
                canEdit = DevExpress.ExpressApp.DataManipulationRight.CanEdit(typeof(BO.Maint.DefaultInterfaceAccounts), null, dia.GLAccount, View.CollectionSource, View.ObjectSpace);
                detailView = Application.CreateDetailView(objSpace, updateDia, false);
                if (canEdit) detailView.ViewEditMode = DevExpress.ExpressApp.Editors.ViewEditMode.Edit;
                e.ShowViewParameters.CreatedView = detailView;
                e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;

                DialogController dlc = Application.CreateController<DialogController>();
                dlc.Accepting += delegate (object s, DialogControllerAcceptingEventArgs evt)
                {
                    // The commit must come before the refresh, otherwise the list would reload
                    // before the changes are stored.
                    objSpace.CommitChanges();
                    ObjectSpace.Refresh();
                };

                dlc.WindowTemplateChanged += delegate (object s, EventArgs e1)
                {
                    // The dialog is resized only when the application implements
                    // ISysaVelApplication; other hosts keep the default size.
                    if (Application is Sys.Interfaces.ISysaVelApplication) (Application as Sys.Interfaces.ISysaVelApplication).Resize(dlc.Window.Template, 300, 700, false);
                };
                e.ShowViewParameters.Controllers.Add(dlc);
            }
        }

    }
}
