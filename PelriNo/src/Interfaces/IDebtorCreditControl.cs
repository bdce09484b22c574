/*
 * Extends ICreditControl with a debtor, a cancelled flag and a settable previous net total.
 */
using PelriNo.BO.AR;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Interfaces
{
    public interface IDebtorCreditControl : ICreditControl
    {
        Debtors Debtor { get; }
        bool IsCancelled { get; }
        decimal PreviousNetTotalAmount { get; set; }
    }
}
