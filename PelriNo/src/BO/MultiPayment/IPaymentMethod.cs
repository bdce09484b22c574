/*
 * Read-only view of one payment: the GL account in DepositTo, a description, and an amount with
 * its local counterpart.
 */
using DevExpress.ExpressApp.DC;
using PelriNo.BO.GL;

namespace PelriNo.BO.MultiPayment
{
    [DomainComponent]
    public interface IPaymentMethod
    {
        GLAccount DepositTo { get; }
        string Description { get; }
        decimal Amount { get; }
        decimal AmountLocal { get; }
    }
}
