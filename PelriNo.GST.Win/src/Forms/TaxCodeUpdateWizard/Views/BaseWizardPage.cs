using System.Windows.Forms;

namespace PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.Views
{
    /// <summary>
    /// A page of the tax code update wizard.
    /// </summary>
    public class BaseWizardPage : UserControl
    {
    }
}
