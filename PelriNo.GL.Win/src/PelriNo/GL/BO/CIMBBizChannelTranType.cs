/*
 * Whether a line of the bank statement file is a debit or a credit.
 */
namespace PelriNo.GL.BO
{
    public enum CIMBBizChannelTranType
    {
        Debit,
        Credit
    }
}
