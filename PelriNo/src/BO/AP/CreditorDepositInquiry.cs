/*
 * Finds which deposits of an AP payment's creditor still have unused balance, and pre-fills the
 * rows already linked to that payment. Setting APPayment stores the payment Id, the creditor Id
 * and the due amount. ReloadData sums what every non-cancelled payment has taken from each deposit
 * and gives back the current payment's own share. It subtracts that from each deposit's amount net
 * of refunds and forfeits and keeps only positive balances. LoadCurrentKnockOffInfo then marks the
 * rows already linked to this payment. APPayment must be set before ReloadData, and
 * GetDepositItems then returns the rows the user selected.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.BO.AP
{
    /// <summary>
    /// Not stored; the Session is used only to run queries.
    /// </summary>
    [NonPersistent]
    public class CreditorDepositInquiry : PersistentBase
    {
        public CreditorDepositInquiry(Session session) : base(session)
        {
        }

        private List<CreditorDepositOutstanding> _OutstandingItems;
        private Guid _CurrentDocumentId;
        private Guid _CompanyId;

        private decimal _KnockOffAmount;

        private APPayment _APPayment;

        public APPayment APPayment
        {
            get { return _APPayment; }
            // The payment is dereferenced at once, so assigning null throws a
            // NullReferenceException.
            set
            {
                _APPayment = value;
                _CurrentDocumentId = _APPayment.Id;
                _CompanyId = _APPayment.Creditor.Id;
                _KnockOffAmount = _APPayment.DueAmount;
            }
        }

        public List<CreditorDepositOutstanding> OutstandingItems
        {
            get { return _OutstandingItems; }
        }

        /// <summary>
        /// Returns an empty list before ReloadData has run. Otherwise it keeps two kinds of row:
        /// checked rows with a positive TakenAmt, such as Checked with 50, and rows that were
        /// linked on load (HiddenChecked) whose amount has since been cleared to 0. The second kind
        /// stays in the result so that a removed allocation is still returned.
        /// </summary>
        public IList<CreditorDepositOutstanding> GetDepositItems()
        {
            if (_OutstandingItems == null) return new List<CreditorDepositOutstanding>();
            var result =
                _OutstandingItems
                .Where(o =>
                    (o.Checked && o.TakenAmt > 0) ||
                    (o.HiddenChecked && o.TakenAmt == 0))
                .ToList();
            return result;
        }

        public void ReloadData()
        {
            // Totals taken from each deposit by all active payments. The current payment's links
            // are subtracted below.
            var linkInCreditorDeposit = new XPQuery<CreditorDepositLink>(Session).Where(m => m.APPayment.IsCancelled == false);
            // The dictionary key is the deposit Id, although the anonymous member is named
            // PaymentId.
            var depositsInCreditorDeposit = linkInCreditorDeposit.GroupBy(m => m.Deposit.Id).Select(g => new
            {
                PaymentId = g.Key,
                TotalPaid = g.Sum(m => m.DepositAmount)
            }).ToDictionary(o => o.PaymentId, o => o.TotalPaid);

            var linkInCurrCreditorDeposit =
                new XPQuery<CreditorDepositLink>(Session).Where(o => o.APPayment != null && o.APPayment.IsCancelled == false && o.APPayment.Id == _CurrentDocumentId).Select(m => new
                {
                    Deposit = m
                }).ToList();

            // The current payment's own links are removed from the totals so that its allocations
            // count as available again while it is being edited. Example: a deposit of 1000 has
            // 600 taken in total, 200 of it by this payment. The total becomes 400, so the row
            // shows 600.
            foreach (var dtl in linkInCurrCreditorDeposit)
            {
                if (depositsInCreditorDeposit.ContainsKey(dtl.Deposit.Deposit.Id))
                    depositsInCreditorDeposit[dtl.Deposit.Deposit.Id] -= dtl.Deposit.DepositAmount;
            }

            // The starting balance is the deposit amount minus refunds and forfeits. Example: 1000
            // − (100 + 50) = 850, from which the amounts taken by other payments are then
            // subtracted.
            var depositsQuery = new XPQuery<CreditorDeposits>(Session).Where(o => o.Creditor.Id == _CompanyId && o.IsCancelled == false).Select(o => new CreditorDepositDocInquiryResult
            {
                Deposit = o,
                Outstanding = o.Amount - (o.TotalRefund + o.TotalForfeit)
            }).ToList();

            foreach (var outstanding in depositsQuery)
            {
                if (depositsInCreditorDeposit.ContainsKey(outstanding.Deposit.Id))
                    outstanding.Outstanding -= depositsInCreditorDeposit[outstanding.Deposit.Id];
            }

            // Deposits fully used by other payments are dropped. If this payment also links such a
            // deposit, that link finds no row below.
            _OutstandingItems = depositsQuery.Where(o => o.Outstanding > 0).Select(o => new CreditorDepositOutstanding(o.Deposit, o.Outstanding)).ToList();

            LoadCurrentKnockOffInfo();
        }

        private void LoadCurrentKnockOffInfo()
        {
            if (APPayment != null)
            {
                // These are the same saved links of the current payment that ReloadData gave back.
                var depositLinks =
                    new XPQuery<CreditorDepositLink>(Session).Where(o => o.APPayment != null && o.APPayment.IsCancelled == false && o.APPayment.Id == _CurrentDocumentId).Select(m => new
                    {
                        Deposit = m
                    }).ToList();

                // Links in the payment's collection whose APPayment is still null are added as
                // well, so that allocations not yet saved are also pre-filled.
                if (_APPayment.CreditorDepositLinks != null && _APPayment.CreditorDepositLinks.Count() > 0) 
                {
                    var createDepositLinks = _APPayment
                        .CreditorDepositLinks
                        .Where(m => m.APPayment == null)
                        .Select(m => new
                        {
                            Deposit = m
                        })
                        .ToList();
                    
                    if (createDepositLinks.Count() > 0)
                        depositLinks.AddRange(createDepositLinks);
                }
                foreach (var dtl in depositLinks)
                {
                    // SingleOrDefault relies on ReloadData producing at most one row per deposit;
                    // a duplicate Doc Id would throw.
                    var outstanding = _OutstandingItems.Where(o => o.Doc.Id == dtl.Deposit.Deposit.Id).SingleOrDefault();
                    if (outstanding != null)
                    {
                        outstanding.TakenAmt = dtl.Deposit.DepositAmount;
                        // A link with a zero amount leaves the row unchecked. IsTransferred marks
                        // rows that come from a link already tied to a payment.
                        outstanding.Checked = outstanding.HiddenChecked = dtl.Deposit.DepositAmount > 0;
                        if (dtl.Deposit.APPayment != null)
                            outstanding.IsTransferred = true;
                    }
                }
            }
        }

        /// <summary>
        /// A mutable holder, so that Outstanding can be reduced after the query has been
        /// materialised.
        /// </summary>
        private class CreditorDepositDocInquiryResult
        {
            public CreditorDeposits Deposit { get; set; }

            public decimal Outstanding { get; set; }
        }
    }
}
