/*
 * Read-only flag marking a record as an unpaid purchase.
 */
namespace PelriNo.Interfaces
{
    public interface IUnpaidPurchase
    {
        bool IsUnpaidPurchase { get; }
    }
}
