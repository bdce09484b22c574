/*
 * Contract for an object that can hold several payments: a settable switch, a plain and a local
 * total, and the IPaymentMethod lines.
 */
using DevExpress.ExpressApp.DC;
using System.Collections.Generic;

namespace PelriNo.BO.MultiPayment
{
    [DomainComponent]
    public interface ISupportMultiPayment
    {
        bool UseMultiPayment { get; set; }
        decimal TotalPayment { get; }
        decimal TotalPaymentLocal { get; }
        IEnumerable<IPaymentMethod> MultiPayments { get; }
    }
}
