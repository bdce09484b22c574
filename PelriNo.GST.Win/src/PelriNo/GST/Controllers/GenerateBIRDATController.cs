/*
 * Abstract base for the controller on a GenerateBIRDAT detail view. It adds the Generate DAT File
 * action, which calls SaveToDAT. It calls UpdateAppearance when the view's controls are created
 * and again each time the object space reports a change to TransactionType. Derived classes supply
 * RefreshData, UpdateAppearance and SaveToDAT.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using PelriNo.GST.BO;

namespace PelriNo.GST.Controllers
{
    /// <summary>
    /// Generates the BIR .DAT file of the chosen month and kind; the amounts shown follow the
    /// kind.
    /// </summary>
    public abstract class GenerateBIRDATController : ViewController<DetailView>
    {
        protected GenerateBIRDATController()
        {
            TargetObjectType = typeof(GenerateBIRDAT);
            var generate = new SimpleAction(this, "GenerateBIRDAT", "Export") { Caption = "Generate DAT File" };
            generate.Execute += (s, e) => SaveToDAT();
        }

        protected GenerateBIRDAT ViewCurrentObject => (GenerateBIRDAT)View.CurrentObject;

        protected override void OnActivated()
        {
            base.OnActivated();
            // Subscribed here and removed in OnDeactivated, so a controller that is activated
            // again does not handle each change twice.
            ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            UpdateAppearance();
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            base.OnDeactivated();
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // Changes to any other property do not refresh the appearance.
            if (e.PropertyName == nameof(GenerateBIRDAT.TransactionType))
                UpdateAppearance();
        }

        protected abstract void RefreshData();

        protected abstract void UpdateAppearance();

        protected abstract void SaveToDAT();
    }
}
