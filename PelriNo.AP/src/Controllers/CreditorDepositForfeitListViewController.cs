using PelriNo.BO.AP;

namespace PelriNo.AP.Controllers
{
    /// <summary>
    /// In nested forfeit lists, a new forfeit is created in the list's own object space and added
    /// straight to the collection, with no detail view opened, as refunds are.
    /// </summary>
    public class CreditorDepositForfeitListViewController : CreditorDepositRefundListViewController
    {
        public CreditorDepositForfeitListViewController()
        {
            TargetObjectType = typeof(APForfeit);
        }
    }
}
