/*
 * A knock-off object that also carries a settable unmatched amount and a read-only reference
 * number.
 */
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface IPayment:IKnockoffObject
    {
        decimal UnmatchAmount { get; set; }
        string ReferenceNo { get; }
    }
}
