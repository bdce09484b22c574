/*
 * Persists one line of an online payment, holding the code of the document it pays for and the
 * amount, linked to its parent OnlinePayment through the PaymentId column.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;

namespace PelriNo.BO.AR
{
    public class OnlinePaymentItem : XPLiteObject

    {
        public OnlinePaymentItem(Session session) : base(session) { }

        [Key]
        public Int32 Id { get; set; }
        /// <summary>
        /// XPO pairs this reference with the parent's collection by the shared association name
        /// "Payment-PaymentItems".
        /// </summary>
        [Association("Payment-PaymentItems")]
        [Persistent("PaymentId")]
        public OnlinePayment Payment { get { return GetPropertyValue<OnlinePayment>("Payment"); } set { SetPropertyValue("Payment", value); } }
        [Size(30)]
        public string PayForCode { get { return GetPropertyValue<string>("PayForCode"); } set { SetPropertyValue("PayForCode", value); } }
        public decimal Amount { get { return GetPropertyValue<decimal>("Amount"); } set { SetPropertyValue("Amount", value); } }
    }
}
