using DevExpress.ExpressApp;
using PelriNo.Base.Win.Wizard;

namespace PelriNo.Base.Win.Controllers.Wizard
{
    /// <summary>
    /// The wizard form of a window shown as a wizard.
    /// </summary>
    public class WizardController : WindowController
    {
        public WizardDetailViewForm WizardForm => Window.Template as WizardDetailViewForm;
    }
}
