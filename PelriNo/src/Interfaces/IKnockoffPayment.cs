/*
 * Exposes a payment's unmatched amount together with its Knockoff business object, both read-only.
 */
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface IKnockoffPayment
    {
        decimal UnmatchAmount { get; }
        Knockoff KnockoffObj { get; }
    }
}
