/*
 * Pairs a master record's payment receipt info with its detail lines; both are read-only for
 * callers.
 */
using System.Collections.Generic;
using PelriNo.BO;
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    public interface IMasterPaymentReceiptInfo
    {
        PaymentReceiptInfo PaymentReceiptInfo { get; }
        IList<IDetailPaymentReceiptInfo> Details { get; } 
    }
}
