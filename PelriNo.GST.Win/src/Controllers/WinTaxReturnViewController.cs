/*
 * Shows and hides the splash screen through the WinApplication; the casts throw if Application is
 * not a WinApplication.
 */
using PelriNo.GST.Controllers;

namespace PelriNo.GST.Win.Controllers
{
    public class WinTaxReturnViewController : TaxReturnViewController
    {
        protected override void StartSplash()
        {
            ((DevExpress.ExpressApp.Win.WinApplication)Application).StartSplash();
        }
        protected override void StopSplash()
        {
            ((DevExpress.ExpressApp.Win.WinApplication)Application).StopSplash();
        }
    }
}
