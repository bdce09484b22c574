using System.Windows.Forms;

namespace PelriNo.Base.Win.Wizard
{
    /// <summary>
    /// Form of a wizard: its page above the wizard buttons.
    /// </summary>
    public class WizardDetailViewForm : Form
    {
        public WizardDetailViewForm()
        {
            Controls.Add(WizardControl);
        }

        public WizardControl WizardControl { get; } = new WizardControl();
    }
}
