/*
 * A payment that is also a knockoff object, with SetTotal taking a decimal.
 */
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface IAdvancePayment : IPayment, IKnockoffObject
    {
        void SetTotal(decimal increasement);
    }
}
