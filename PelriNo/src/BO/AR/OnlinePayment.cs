/*
 * Records one online payment: amount and currency, status text, product and customer details,
 * payment method and time, keyed by TransactionId. As an XPLiteObject it has no generated key and
 * no optimistic-locking or deferred-deletion fields, so TransactionId alone identifies the row and
 * deletes are physical. It points to an ARReceipt through a plain reference column and owns its
 * OnlinePaymentItem lines through an aggregated association. The payslip image is not stored; it
 * is read on demand from PayslipUrl and held in a private field for the life of the instance.
 */
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using System;
using System.ComponentModel;
using System.Net;

namespace PelriNo.BO.AR
{
    [ImageName("BO_Receipt"), SysaVelModule(ModuleValue.Finance)]
    [SysaVelModuleV2(ModuleValue2.ProductionDSC)]
    public class OnlinePayment : XPLiteObject
    {
        #region Constructors

        public OnlinePayment(Session session) : base(session) { }

        #endregion
        #region Model
        /// <summary>
        /// Unlike the three-character Currency, Amount has no DbType attribute, so its stored
        /// precision is whatever XPO maps decimal to by default.
        /// </summary>
        public decimal Amount
        {
            get { return GetPropertyValue<decimal>("Amount"); }
            set { SetPropertyValue("Amount", value); }
        }

        /// <summary>
        /// Three characters, enough for an ISO 4217 currency code.
        /// </summary>
        [Size(3)]
        public string Currency
        {
            get { return GetPropertyValue<string>("Currency"); }
            set { SetPropertyValue("Currency", value); }
        }

        [Size(10)]
        public string Status
        {
            get { return GetPropertyValue<string>("Status"); }
            set { SetPropertyValue("Status", value); }
        }

        /// <summary>
        /// State is a hidden number kept apart from the visible Status text, so code that sets one
        /// does not update the other.
        /// </summary>
        [Browsable(false)]
        public int State
        {
            get { return GetPropertyValue<int>("State"); }
            set { SetPropertyValue("State", value); }
        }

        [Size(128)]
        public string ProdDesc
        {
            get { return GetPropertyValue<string>("ProdDesc"); }
            set { SetPropertyValue("ProdDesc", value); }
        }

        [Browsable(false)]
        [Size(32)]
        public string ProdName
        {
            get { return GetPropertyValue<string>("ProdName"); }
            set { SetPropertyValue("ProdName", value); }
        }

        [Browsable(false)]
        [Size(40)]
        public string ReferenceId
        {
            get { return GetPropertyValue<string>("ReferenceId"); }
            set { SetPropertyValue("ReferenceId", value); }
        }

        public PaymentType PaymentType
        {
            get { return GetPropertyValue<PaymentType>("PaymentType"); }
            set { SetPropertyValue("PaymentType", value); }
        }

        /// <summary>
        /// The URL is hidden from the views and only read through PayslipImage.
        /// </summary>
        [Size(250), VisibleInListView(false), VisibleInDetailView(false)]
        public string PayslipUrl
        {
            get { return GetPropertyValue<string>("PayslipUrl"); }
            set { SetPropertyValue("PayslipUrl", value); }
        }

        /// <summary>
        /// Downloaded from PayslipUrl on first read and then cached for the life of the object;
        /// changing PayslipUrl afterwards does not clear the cache.
        /// </summary>
        [ImageEditor, NonPersistent, VisibleInListView(false)]
        public byte[] PayslipImage
        {
            get
            {
                // The cache is checked before the URL, so once an image is loaded, clearing
                // PayslipUrl still returns the cached bytes.
                if (_payslipImage != null)
                    return _payslipImage;
                else if (string.IsNullOrEmpty(PayslipUrl))
                    return null;
                else
                {
                    // A bad URL or failed download shows no image instead of throwing inside the
                    // property getter; the failure is not cached, so the next read tries again.
                    try
                    {
                        using (WebClient wc = new WebClient())
                        {
                            // Both a malformed or relative URL, which makes the Uri constructor
                            // throw, and a failed download land in the catch below. DownloadData
                            // blocks until the whole response is read.
                            _payslipImage = wc.DownloadData(new Uri(PayslipUrl));
                            return _payslipImage;
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }
        /// <summary>
        /// The Persistent attribute stores this reference in a ReceiptId column. With no
        /// Association, the receipt has no collection of payments pointing back.
        /// </summary>
        [Persistent("ReceiptId")]
        public ARReceipt Receipt
        {
            get { return GetPropertyValue<ARReceipt>("Receipt"); }
            set { SetPropertyValue("Receipt", value); }
        }

        /// <summary>
        /// Aggregated makes the items part of this payment, so they are deleted with it. The
        /// association name must match the one on the OnlinePaymentItem side.
        /// </summary>
        [Aggregated, VisibleInDetailView(false), Association("Payment-PaymentItems")]
        public XPCollection<OnlinePaymentItem> PaymentItems { get { return GetCollection<OnlinePaymentItem>("PaymentItems"); } }

        #endregion

        #region TxId

        /// <summary>
        /// The key is the gateway transaction id, not a generated one, so it must be set before the
        /// object is saved.
        /// </summary>
        [Key]
        public long TransactionId
        {
            get { return GetPropertyValue<long>("TransactionId"); }
            set { SetPropertyValue("TransactionId", value); }
        }
        #endregion

        /// <summary>
        /// The invoice number is kept as text up to 32 characters, not as a reference to an invoice
        /// object.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Invoice No."), Size(32)]
        public string OrderId
        {
            get { return GetPropertyValue<string>("OrderId"); }
            set { SetPropertyValue("OrderId", value); }
        }

        [DevExpress.Xpo.DisplayName("Customer #"), Size(32)]
        public string CustomerCode
        {
            get { return GetPropertyValue<string>("CustomerCode"); }
            set { SetPropertyValue("CustomerCode", value); }
        }

        [DevExpress.Xpo.DisplayName("Customer Name"), Size(250)]
        public string CustomerName
        {
            get { return GetPropertyValue<string>("CustomerName"); }
            set { SetPropertyValue("CustomerName", value); }
        }

        [DevExpress.Xpo.DisplayName("Category"), Size(100)]
        public string CustomerCategory
        {
            get { return GetPropertyValue<string>("CustomerCategory"); }
            set { SetPropertyValue("CustomerCategory", value); }
        }

        [DevExpress.Xpo.DisplayName("Phone #"), Size(20)]
        public string PhoneNo
        {
            get { return GetPropertyValue<string>("PhoneNo"); }
            set { SetPropertyValue("PhoneNo", value); }
        }

        [Size(20)]
        public string PaymentMethod
        {
            get { return GetPropertyValue<string>("PaymentMethod"); }
            set { SetPropertyValue("PaymentMethod", value); }
        }

        public DateTime TransactionTime
        {
            get { return GetPropertyValue<DateTime>("TransactionTime"); }
            set { SetPropertyValue("TransactionTime", value); }
        }

        /// <summary>
        /// Plain field, not a property value, so filling the cache raises no change notification
        /// and does not mark the object as modified.
        /// </summary>
        private byte[] _payslipImage;
    }
}
