using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using PelriNo.Interfaces;

namespace PelriNo.GST.Controllers
{
    /// <summary>
    /// Bad-debt recovery on payments: a payment that knocks off a document written off as bad
    /// debt must be a bad-debt recovery.
    /// </summary>
    public class BadDebtRecoveryService : ViewController<DetailView>
    {
        public BadDebtRecoveryService()
        {
            TargetObjectType = typeof(IPaymentOwner);
        }

        /// <summary>
        /// The payment's detail view, which holds the recovered bad-debt items.
        /// </summary>
        protected DetailView ReceiptBDRecover { get; private set; }

        protected override void OnActivated()
        {
            base.OnActivated();
            ReceiptBDRecover = View;
            ReceiptBDRecoverControlsCreated();
        }

        protected virtual void ReceiptBDRecoverControlsCreated()
        {
        }

        public void ValidateBadDebtRecover(IPaymentOwner owner, CancelEventArgs e)
        {
            bool paysBadDebt = owner.KnockoffItems.Any(o => o.Payment != 0 && o.PayFor.Doc is IBadDebt badDebt && badDebt.IsBadDebt);
            if (paysBadDebt && !(owner.Payment.Doc is IBadDebtRecovery recovery && recovery.IsBadDebtRecovery))
                throw new UserFriendlyException("The payment knocks off a document written off as bad debt: post it as a bad debt recovery.");
        }
    }
}
