/*
 * Lists the tax code update actions, from UpToDate through creating, changing the code and
 * updating fields.
 */
namespace PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels
{
    public enum TaxCodeUpdateAction
    {
        UpToDate,
        Create,
        ChangeCode,
        UpdateDescription,
        UpdateActive,
        UpdateSRA,
        UpdateRate
    }
}
