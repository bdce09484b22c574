/*
 * Lets a record get and set its payment receipt info.
 */
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    public interface ISupportPaymentReceiptInfo
    {
        PaymentReceiptInfo PaymentReceiptInfo { get; set; }
    }
}
