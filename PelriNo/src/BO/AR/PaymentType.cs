/*
 * Two payment kinds with implicit values: BizPay is 0, ManualPay is 1.
 */
namespace PelriNo.BO.AR
{
    public enum PaymentType
    {
        BizPay,
        ManualPay
    }
}
