/*
 * Subclasses supply the loading display, and the base class calls ShowLoading, runs the return's
 * inquiry over its taxable start and end dates, then calls HideLoading.
 */
using DevExpress.ExpressApp;
using PelriNo.GST.BO;

namespace PelriNo.GST.Controllers
{
    /// <summary>
    /// Opening a return not yet inquired (Draft) fills its declaration figures for its period,
    /// showing a loading status meanwhile.
    /// </summary>
    public abstract class VATDeclarationDetailViewController : ViewController<DetailView>
    {
        protected VATDeclarationDetailViewController()
        {
            TargetObjectType = typeof(TaxReturns);
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            var taxReturn = View.CurrentObject as TaxReturns;
            // A missing current object, a return past Draft, or an end date left at MinValue skips
            // the inquiry and shows no loading status.
            if (taxReturn == null || taxReturn.Status != TaxReturnStatus.Draft || taxReturn.TaxableEndDate == System.DateTime.MinValue)
                return;
            ShowLoading();
            // HideLoading sits in finally, so it is called even when the inquiry throws.
            try
            {
                taxReturn.Inquiry(taxReturn.TaxableStartDate, taxReturn.TaxableEndDate);
            }
            finally
            {
                HideLoading();
            }
        }

        protected abstract void ShowLoading();

        protected abstract void HideLoading();
    }
}
