/*
 * Owns a payment and its matching. It creates matched-data rows, exposes knock-off items and the
 * XPO match source, reports the unmatched amount, refreshes, auto-matches, and looks up matches by
 * payment id or pay-for id. The payment-id lookup returns an array, while the pay-for-id lookup
 * returns an enumerable.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface IPaymentOwner
    {
        IPayment Payment { get; }
        IMatchedData CreateMatchedData();
        IList<KnockoffDetailItem> KnockoffItems { get; }
        XPBaseCollection MatchedDataSource { get; }
        decimal GetUnmatchedAmount();
        void RefreshData();
        void AutoMatch();
        IMatchedData[] GetPaymentData(Guid paymentId);
        IEnumerable<IMatchedData> GetPayForData(Guid payforId);
    }
}
