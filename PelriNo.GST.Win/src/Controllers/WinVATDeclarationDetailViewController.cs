/*
 * Fills the base controller's loading hooks with a status window: ShowLoading shows "Loading..."
 * through ProgressHelper and HideLoading closes it.
 */
using PelriNo.Base.Win.Helpers;
using PelriNo.GST.Controllers;


namespace PelriNo.GST.Win.Controllers
{
    public class WinVATDeclarationDetailViewController : VATDeclarationDetailViewController
    {
        protected override void ShowLoading()
        {
            ProgressHelper.UpdateStatus("GenerateDate", "Loading...");
        }

        protected override void HideLoading()
        {
            ProgressHelper.CloseStatus();
        }
    }
}
