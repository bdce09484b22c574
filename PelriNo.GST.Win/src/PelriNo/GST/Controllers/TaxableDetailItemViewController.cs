using DevExpress.ExpressApp;
using PelriNo.BO;

namespace PelriNo.GST.Controllers
{
    /// <summary>
    /// Runs on the taxable detail lines of documents.
    /// </summary>
    public class TaxableDetailItemViewController : ViewController
    {
        public TaxableDetailItemViewController()
        {
            TargetObjectType = typeof(ITaxableAccountDetailItem);
        }
    }
}
