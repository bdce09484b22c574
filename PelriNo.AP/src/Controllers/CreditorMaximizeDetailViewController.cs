/*
 * Applies the inherited maximize-detail-view behaviour to creditor objects, because
 * TargetObjectType limits the controller to Creditors.
 */
using PelriNo.BO.AP;
using PelriNo.Sys.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;
using PelriNo.BO.Purchase;

namespace PelriNo.AP.Controllers
{
    public class CreditorMaximizeDetailViewController : Base.Controllers.MaximizeDetailViewController
    {
        public CreditorMaximizeDetailViewController() 
        {
            this.TargetObjectType = typeof(Creditors);
            
        }
    }
}
