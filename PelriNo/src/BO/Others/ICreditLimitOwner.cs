/*
 * Lets an object supply its GL account and build a CreditControl.
 */
using PelriNo.BO.GL;

namespace PelriNo.BO.Others
{
    public interface ICreditLimitOwner
    {
        GLAccount GetGLAccount();
        CreditControl CreateCreditControl();
    }
}
