/*
 * A detail's settable payment receipt info plus its master object.
 */
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    public interface IDetailPaymentReceiptInfo
    {
        PaymentReceiptInfo PaymentReceiptInfo { get; set; }
        IMasterPaymentReceiptInfo MasterObject { get; }
    }
}
