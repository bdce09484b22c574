/*
 * Builds a non-persistent list of one stock item's purchases so the user can pick one. GetInstance
 * queries the item's stock transactions that have a positive quantity and are not cancelled,
 * newest first. It turns each into a history item and marks the item whose Id matches the
 * transaction given; GetSelectedItem then returns the first marked item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.Stock;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// The purchases (stock in) of one stock item, with the one already referenced selected.
    /// </summary>
    [NonPersistent]
    public class MarginSchemePurchaseHistory : XPBaseObject
    {
        public MarginSchemePurchaseHistory(Session session) : base(session) { }

        int fId;
        /// <summary>
        /// Key needed by XPO for a non-persistent object; GetInstance never sets it, so it stays 0.
        /// </summary>
        [Key, Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        /// <summary>
        /// Filled only by GetInstance; the getter returns this same list, so callers can change the
        /// items' Select flags on it.
        /// </summary>
        readonly List<MarginSchemePurchaseHistoryItem> fPurchaseHistoryItem = new List<MarginSchemePurchaseHistoryItem>();
        public IList<MarginSchemePurchaseHistoryItem> PurchaseHistoryItem
        {
            get { return fPurchaseHistoryItem; }
        }

        public static MarginSchemePurchaseHistory GetInstance(Session session, Guid stockId, Guid transactionId)
        {
            var history = new MarginSchemePurchaseHistory(session);
            var purchases = new XPQuery<StockTransactions>(session)
                .Where(o => o.Stock.Id == stockId && o.Qty > 0 && !o.IsCancelled)
                .OrderByDescending(o => o.TransactionDate).ToList();
            foreach (var purchase in purchases)
                history.fPurchaseHistoryItem.Add(new MarginSchemePurchaseHistoryItem(session)
                {
                    TransactionId = purchase.Id,
                    TransactionDate = purchase.TransactionDate,
                    DocumentCode = purchase.DocumentCode,
                    UnitPrice = purchase.UOMPrice,
                    Select = purchase.Id == transactionId
                });
            return history;
        }

        public MarginSchemePurchaseHistoryItem GetSelectedItem()
        {
            // Returns null when no item is marked; if several are marked, the newest wins because
            // the list is ordered by date, newest first.
            return fPurchaseHistoryItem.FirstOrDefault(o => o.Select);
        }
    }
}
