/*
 * Holds one flat row of receipt data with no table behind it. NonPersistent tells XPO not to map
 * or save the class, so instances live only in the session that creates them. The row pairs
 * receipt code and date with GL account, project, currency and company fields, plus a detail
 * account and description. It holds document-currency and local amounts at both total and detail
 * level. Nothing here computes or checks values: every property is plain storage filled by the
 * caller, and each setter goes through SetPropertyValue so bound views see changes.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// XPLiteObject is the lighter XPO base without deferred deletion and optimistic locking, which
    /// fits a class that has no table.
    /// </summary>
    [NonPersistent]
    public class SOAPostDatedChequeReceived : XPLiteObject
    {
        private string _CompanyName;
        private string _CompanyCode;
        private decimal _AmountLocal;
        private decimal _Amount;
        private string _DetailReference;
        private string _DetailDescription;
        private string _DetailAccountName;
        private string _DetailAccountCode;
        private int _Pos;
        private bool _IsPostDatedCheque;
        private decimal _TotalAmountLocal; 
        private bool _IsCancelled;
        private decimal _TotalAmount;
        private decimal _CurrencyRate;
        private string _CurrencyCode;
        private string _ProjectName;
        private string _ProjectCode;
        private string _ReferenceNo;
        private string _GLAccountName;
        private string _GLAccountCode;
        private DateTime _ReceiptDate;
        private string _ReceiptCode;

        /// <summary>
        /// Every instance must be created against a Session, even though nothing is saved.
        /// </summary>
        public SOAPostDatedChequeReceived(Session session) : base(session) { }
        public string ReceiptCode
        {
            get { return _ReceiptCode; }
            // nameof keeps the notified name in step with the property if it is renamed.
            // SetPropertyValue raises the change only when the new value differs from the stored
            // one.
            set { SetPropertyValue(nameof(ReceiptCode), ref _ReceiptCode, value); }
        }
        public DateTime ReceiptDate
        {
            get { return _ReceiptDate; }
            // The type is not nullable, so an unset receipt date stays at DateTime.MinValue.
            set { SetPropertyValue(nameof(ReceiptDate), ref _ReceiptDate, value); }
        }
        public string GLAccountCode
        {
            get { return _GLAccountCode; }
            set { SetPropertyValue(nameof(GLAccountCode), ref _GLAccountCode, value); }
        }

        public string GLAccountName
        {
            get { return _GLAccountName; }
            set { SetPropertyValue(nameof(GLAccountName), ref _GLAccountName, value); }
        }

        public string ReferenceNo
        {
            get { return _ReferenceNo; }
            set { SetPropertyValue(nameof(ReferenceNo), ref _ReferenceNo, value); }
        }

        public string ProjectCode
        {
            get { return _ProjectCode; }
            set { SetPropertyValue(nameof(ProjectCode), ref _ProjectCode, value); }
        }

        public string ProjectName
        {
            get { return _ProjectName; }
            set { SetPropertyValue(nameof(ProjectName), ref _ProjectName, value); }
        }

        public string CurrencyCode
        {
            get { return _CurrencyCode; }
            set { SetPropertyValue(nameof(CurrencyCode), ref _CurrencyCode, value); }
        }

        /// <summary>
        /// CurrencyRate is stored as given. Nothing here derives TotalAmountLocal or AmountLocal
        /// from it, so the caller must set each local figure itself.
        /// </summary>
        public decimal CurrencyRate
        {
            get { return _CurrencyRate; }
            set { SetPropertyValue(nameof(CurrencyRate), ref _CurrencyRate, value); }
        }

        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { SetPropertyValue(nameof(TotalAmount), ref _TotalAmount, value); }
        }
        public decimal TotalAmountLocal
        {
            get { return _TotalAmountLocal; }
            set { SetPropertyValue(nameof(TotalAmountLocal), ref _TotalAmountLocal, value); }
        }

        /// <summary>
        /// Both this flag and IsPostDatedCheque default to false, so a row reads as neither
        /// cancelled nor post-dated unless the caller sets them.
        /// </summary>
        public bool IsCancelled
        {
            get { return _IsCancelled; }
            set { SetPropertyValue(nameof(IsCancelled), ref _IsCancelled, value); }
        }

        public bool IsPostDatedCheque
        {
            get { return _IsPostDatedCheque; }
            set { SetPropertyValue(nameof(IsPostDatedCheque), ref _IsPostDatedCheque, value); }
        }

        /// <summary>
        /// Pos defaults to 0, and no code here keeps it unique or ordered across rows.
        /// </summary>
        public int Pos
        {
            get { return _Pos; }
            set { SetPropertyValue(nameof(Pos), ref _Pos, value); }
        }

        public string DetailAccountCode
        {
            get { return _DetailAccountCode; }
            set { SetPropertyValue(nameof(DetailAccountCode), ref _DetailAccountCode, value); }
        }

        public string DetailAccountName
        {
            get { return _DetailAccountName; }
            set { SetPropertyValue(nameof(DetailAccountName), ref _DetailAccountName, value); }
        }

        public string DetailDescription
        {
            get { return _DetailDescription; }
            set { SetPropertyValue(nameof(DetailDescription), ref _DetailDescription, value); }
        }

        public string DetailReference
        {
            get { return _DetailReference; }
            set { SetPropertyValue(nameof(DetailReference), ref _DetailReference, value); }
        }

        /// <summary>
        /// Amount and AmountLocal are independent of TotalAmount and TotalAmountLocal. Setting one
        /// pair does not change the other.
        /// </summary>
        public decimal Amount
        {
            get { return _Amount; }
            set { SetPropertyValue(nameof(Amount), ref _Amount, value); }
        }
        public decimal AmountLocal
        {
            get { return _AmountLocal; }
            set { SetPropertyValue(nameof(AmountLocal), ref _AmountLocal, value); }
        }

        public string CompanyCode
        {
            get { return _CompanyCode; }
            set { SetPropertyValue(nameof(CompanyCode), ref _CompanyCode, value); }
        }
        public string CompanyName
        {
            get { return _CompanyName; }
            set { SetPropertyValue(nameof(CompanyName), ref _CompanyName, value); }
        }
    }
}
