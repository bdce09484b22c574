/*
 * Read-only flag marking whether a payment is for an unpaid purchase.
 */
namespace PelriNo.Interfaces
{
    public interface IPaymentForUnpaidPurchase
    {
        bool IsPaymentForUnpaidPurchase { get; }
    }
}
