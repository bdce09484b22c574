using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using PelriNo.Sys;

namespace PelriNo.Base.Win.Wizard
{
    /// <summary>
    /// Shows a wizard object in its own object space as a modal dialog, from the view the action
    /// runs on.
    /// </summary>
    public static class WizardActionExtensions
    {
        public static void CreateWizardView(this SimpleActionExecuteEventArgs e, IObjectSpace objectSpace, object wizardObject, View sourceView)
        {
            var application = GlobalData.Application;
            e.ShowViewParameters.CreatedView = application.CreateDetailView(objectSpace, wizardObject, true);
            e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
            var dialogController = application.CreateController<DialogController>();
            dialogController.SaveOnAccept = false;
            e.ShowViewParameters.Controllers.Add(dialogController);
        }
    }
}
