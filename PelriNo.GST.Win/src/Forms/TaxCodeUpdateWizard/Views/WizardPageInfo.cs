/*
 * Pairs a wizard page's view model with the view that displays it.
 */
namespace PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.Views;

public class WizardPageInfo {
    public WizardPageInfo(IWizardPageViewModel model, BaseWizardPage view) {
        Model = model;
        View = view;
    }

    public IWizardPageViewModel Model { get; set; }

    public BaseWizardPage View { get; set; }
}
