/*
 * Non-persistent row of the purchase history: one stock-in transaction with its date, document
 * code and unit price, copied from that transaction by MarginSchemePurchaseHistory.GetInstance.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// One purchase of the stock item; Select marks the purchase whose unit cost is taken.
    /// </summary>
    [NonPersistent]
    public class MarginSchemePurchaseHistoryItem : XPBaseObject
    {
        public MarginSchemePurchaseHistoryItem(Session session) : base(session) { }

        Guid fTransactionId;
        /// <summary>
        /// The key is the source transaction's Id, so each row stands for exactly one stock
        /// transaction.
        /// </summary>
        [Key, Browsable(false)]
        public Guid TransactionId
        {
            get { return fTransactionId; }
            set { SetPropertyValue<Guid>(nameof(TransactionId), ref fTransactionId, value); }
        }

        /// <summary>
        /// GetInstance sets this on the row matching the transaction it was given; GetSelectedItem
        /// returns the first row that has it set.
        /// </summary>
        bool fSelect;
        public bool Select
        {
            get { return fSelect; }
            set { SetPropertyValue<bool>(nameof(Select), ref fSelect, value); }
        }

        DateTime fTransactionDate;
        public DateTime TransactionDate
        {
            get { return fTransactionDate; }
            set { SetPropertyValue<DateTime>(nameof(TransactionDate), ref fTransactionDate, value); }
        }

        string fDocumentCode;
        public string DocumentCode
        {
            get { return fDocumentCode; }
            set { SetPropertyValue<string>(nameof(DocumentCode), ref fDocumentCode, value); }
        }

        /// <summary>
        /// Holds the transaction's UOMPrice as copied by GetInstance.
        /// </summary>
        decimal fUnitPrice;
        public decimal UnitPrice
        {
            get { return fUnitPrice; }
            set { SetPropertyValue<decimal>(nameof(UnitPrice), ref fUnitPrice, value); }
        }
    }
}
