/*
 * Gives GST return detail views an Inquiry action that recomputes the return over its own taxable
 * start and end dates and marks it as inquired. A splash screen from the derived controller shows
 * while the work runs.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using PelriNo.GST.BO;

namespace PelriNo.GST.Controllers
{
    /// <summary>
    /// Inquiry on a GST return: totals its taxable period again, with a splash while it runs.
    /// </summary>
    public abstract class TaxReturnViewController : ViewController<DetailView>
    {
        protected TaxReturnViewController()
        {
            TargetObjectType = typeof(TaxReturns);
            var inquiry = new SimpleAction(this, "TaxReturnInquiry", PredefinedCategory.View) { Caption = "Inquiry" };
            inquiry.Execute += (s, e) =>
            {
                var taxReturn = (TaxReturns)View.CurrentObject;
                StartSplash();
                try
                {
                    // Status is set only when Inquiry returns; if it throws, the finally block
                    // still closes the splash.
                    taxReturn.Inquiry(taxReturn.TaxableStartDate, taxReturn.TaxableEndDate);
                    taxReturn.Status = TaxReturnStatus.Inquiry;
                }
                finally
                {
                    StopSplash();
                }
            };
        }

        protected abstract void StartSplash();

        protected abstract void StopSplash();
    }
}
