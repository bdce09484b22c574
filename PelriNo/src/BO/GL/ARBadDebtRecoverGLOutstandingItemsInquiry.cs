/*
 * Builds the list of bad debt relief amounts that a recovery document can still draw on. It covers
 * one debtor, or every debtor when CompanyId is empty. ReloadDataCore first totals what other
 * non-cancelled journals have already recovered, keyed by the relieved journal detail or past
 * invoice. It then collects relief journal lines and migrated past invoices dated up to _ToDate
 * whose remaining balance is above zero. A second pass fills each item with amounts, tax code and
 * two balances read from the relief and recovery records. The results go into the inherited
 * _OutstandingItems, which is rebuilt on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using System.Diagnostics.CodeAnalysis;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.AR;
using PelriNo.BO.GST;
using PelriNo.Common;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// NonPersistent keeps XPO from mapping the class to a table; its items come from queries run
    /// each time the data is reloaded.
    /// </summary>
    [NonPersistent]
    public class ARBadDebtRecoverGLOutstandingItemsInquiry : BadDebtRecoverGLOutstandingItemsInquiry
    {
        #region Constructors
        public ARBadDebtRecoverGLOutstandingItemsInquiry(Session session) : base(session) { }
        public ARBadDebtRecoverGLOutstandingItemsInquiry(Session session, DateTime date, Guid companyId, Guid currentDocumentId) : base(session, date, companyId, currentDocumentId) { }
        #endregion
        /// <summary>
        /// Replaces _OutstandingItems with relief journal items first and migrated invoice items
        /// after, each group ordered by date and then by document code.
        /// </summary>
        protected override void ReloadDataCore()
        {
            // CompanyId is looked up as a Debtors key; when no debtor matches, debtorAccount stays
            // null.
            Debtors debtor = Session.GetObjectByKey<Debtors>(CompanyId);
            var debtorAccount = debtor != null ? debtor.GLAccount : null;
            Dictionary<Guid, decimal> recoveredDic = null;

            // Recoveries by the document being edited (DocumentId) are left out, so its own lines
            // never reduce the balances it is offered.
            var q1 = from o in Session.Query<JournalDetail>()
                     where o.Journal.Id != this.DocumentId && o.RecoveredJournalDetail != null && o.NetCreditForeign > 0 && o.Journal.IsCancelled == false
                     group o by o.RecoveredJournalDetail.Id into g
                     select new { DocId = g.Key, RecoveredAmount = g.Sum(m => m.NetCreditForeign) };
            var q2 = from o in Session.Query<JournalDetail>()
                     where o.Journal.Id != this.DocumentId && o.RecoveredPastInvoice != null && o.NetCreditForeign > 0 && o.Journal.IsCancelled == false
                     group o by o.RecoveredPastInvoice.Id into g
                     select new { DocId = g.Key, RecoveredAmount = g.Sum(m => m.NetCreditForeign) };

            // Both queries feed one dictionary keyed by the relieved record's Id: q1 keys are
            // journal detail ids and q2 keys are past invoice ids. Because each query is grouped
            // by its key, it returns each key once.
            var q3 = q1.Concat(q2).ToArray();
            recoveredDic = new Dictionary<Guid, decimal>();
            foreach (var item in q3)
            {
                recoveredDic.Add(item.DocId, item.RecoveredAmount);
            }

            List<AccountOutstandingItem> badDebtReliefItems = new List<AccountOutstandingItem>();
            _OutstandingItems = new List<AccountOutstandingItem>();


            // Each relief journal debit line is matched to its BadDebtReliefDetail, and with a
            // non-empty CompanyId only reliefs posted to the debtor's GL account pass. Outstanding
            // is the debit less what was recovered elsewhere: a debit of 500 with 200 recovered
            // gives 300.
            var q = this.Session.Query<JournalDetail>().Join(Session.Query<BadDebtReliefDetail>(), t1 => new { t1.Id }, t2 => new { t2.JournalDetail.Id }, (t1, t2) => new { t1, t2 })
                .Where(o => o.t1.Journal.DocDate <= this._ToDate && o.t1.Journal.IsBadDebtRelief == true
                && o.t1.GLAccount != null
                && o.t1.NetDebitForeign > 0
                && (this.CompanyId == Guid.Empty || o.t2.BadDebtRelief.GLAccount == debtorAccount)
                && o.t1.Journal.IsCancelled == false)
                .OrderBy(o => o.t1.Journal.DocDate).ThenBy(o => o.t1.Journal.DocCode).Select(o => new ReliefDetails()
                {
                    Doc = o.t1.Journal,
                    Item = o.t1,
                    Outstanding = recoveredDic.ContainsKey(o.t1.Id) ? o.t1.NetDebitForeign - recoveredDic[o.t1.Id] : o.t1.NetDebitForeign
                }).ToArray();

            // Fully recovered lines, with Outstanding of zero or less, are dropped before items
            // are built; the outstanding value is passed twice to the constructor.
            badDebtReliefItems = q.Where(o => o.Outstanding > 0).Select(o =>
            {
                AccountOutstandingItem item = new AccountOutstandingItem(o.Doc, o.Item, o.Outstanding, o.Outstanding);
                item.IsTaxInclusive = this.IsBadDebtItemTaxInclusive(o.Item as JournalDetail);
                return item;
            }).ToList();

            if (badDebtReliefItems.Count > 0)
                _OutstandingItems.AddRange(badDebtReliefItems);

            // An empty CompanyId takes migrated invoices of every debtor, as the journal query
            // above does for relief lines.
            var q4 = this.Session.Query<PastInvoices>().Where(o => o.TaxDate <= this._ToDate && (this.CompanyId == Guid.Empty || o.Debtor.Id == this.CompanyId)
                && o.Debtor.GLAccount != null && o.DueAmount > 0
                && o.IsMigratedBadDebtRelief && o.MigratedReliefAmount > 0
                && o.IsCancelled == false)
                .OrderBy(o => o.TaxDate).ThenBy(o => o.DocCode)
                .Select(o => new ReliefDetails()
                {
                    Doc = o,
                    Item = null,
                    Outstanding = recoveredDic.ContainsKey(o.Id) ? o.MigratedReliefTax - recoveredDic[o.Id] : o.MigratedReliefTax,
                }).ToArray();

            // A migrated invoice has no journal line, so the invoice itself is passed as the
            // account item and its amounts are marked tax exclusive.
            badDebtReliefItems = q4.Where(o => o.Outstanding > 0).Select(o => new AccountOutstandingItem(o.Doc, (ITaxableAccountPastDoc)o.Doc, o.Outstanding, o.Outstanding) { IsTaxInclusive = false }).ToList();

            if (badDebtReliefItems.Count > 0)
                _OutstandingItems.AddRange(badDebtReliefItems);


            // This second pass overwrites the amount fields of each item with figures from the
            // relief records, and replaces the Outstanding value set at construction.
            foreach (AccountOutstandingItem item in _OutstandingItems)
            {
                if (item.Doc is Journal)
                {
                    Journal badDebtReliefJournal = (Journal)item.Doc;
                    JournalDetail badDebtReliefJournalDetail = (JournalDetail)item.AccountItem;
                    // The first relief detail found for the line supplies the amounts, tax code
                    // and rate used below.
                    var detail = Session.Query<BadDebtReliefDetail>().FirstOrDefault(o => o.JournalDetail == badDebtReliefJournalDetail);

                    // Amount is the relief net of tax: a relief of 106 with tax of 6 gives Amount
                    // 100, TaxAmount 6 and NetAmount 106.
                    item.SubAmount = item.Amount = detail.ReliefAmount - detail.ReliefTaxAmount;
                    item.SubAmountLocal = item.AmountLocal = detail.ReliefAmountLocal - detail.ReliefTaxAmountLocal;


                    item.TaxCode = detail.BadDebtRelief.TaxCode;
                    item.TaxRate = detail.BadDebtRelief.TaxCode.TaxRate;
                    item.TaxAmount = detail.ReliefTaxAmount;
                    item.TaxAmountLocal = detail.ReliefTaxAmountLocal;

                    item.NetAmount = detail.ReliefAmount;
                    item.NetAmountLocal = detail.ReliefAmountLocal;

                    // ItemOutstanding covers this one line: its relief total less the recoveries
                    // drawn from it by other non-cancelled recovery journals.
                    Decimal relieved = this.Session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief.Journal == badDebtReliefJournal && o.JournalDetail == badDebtReliefJournalDetail)
                            .Select(o => o.ReliefAmount).Sum();



                    Decimal itemRepaid = this.Session.Query<BadDebtRecoverDetail>().Where(o => o.FromJournalDetail.Journal == badDebtReliefJournal
                        && o.FromJournalDetail == badDebtReliefJournalDetail
                        && o.BadDebtRecover.Journal.Id != this.DocumentId
                        && o.BadDebtRecover.Journal.IsCancelled == false)
                        .Select(o => o.RecoverAmount).Sum();


                    item.ItemOutstanding = relieved - itemRepaid;

                    // Outstanding covers the whole relief journal: all its relief amounts less all
                    // recoveries drawn from any of its lines, again leaving out the current
                    // document.
                    Decimal relieved1 = this.Session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief.Journal == badDebtReliefJournal)
                        .Select(o => o.ReliefAmount).Sum();

                    Decimal repaid = this.Session.Query<BadDebtRecoverDetail>().Where(o => o.FromJournalDetail.Journal == badDebtReliefJournal
                        && o.BadDebtRecover.Journal.Id != this.DocumentId
                        && o.BadDebtRecover.Journal.IsCancelled == false)
                        .Select(o => o.RecoverAmount).Sum();

                    item.Outstanding = relieved1 - repaid;

                }
                else if (item.Doc is PastInvoices)
                {
                    PastInvoices badDebtReliefInv = (PastInvoices)item.Doc;
                    // The tax code is the active system tax code matched by this criteria. If none
                    // is found, the item's tax rate is left unchanged.
                    TaxCodes taxCode = this.Session.FindObject<TaxCodes>(CriteriaOperator.Parse("TaxDescription = 13 And IsActive = True And IsSystemData = True"));
                    item.TaxCode = taxCode;
                    if (taxCode != null)
                        item.TaxRate = taxCode.TaxRate;
                    if (item.TaxRate > 0)
                    {
                        // Tax is taken out of the tax-inclusive relief amount. At a rate of 0.06,
                        // 106 × 0.06 / 1.06 = 6, so Amount becomes 100. The local figures are
                        // computed from the same MigratedReliefAmount.
                        item.TaxAmount = AdjustmentHelper.RoundUp(badDebtReliefInv.MigratedReliefAmount * item.TaxRate / (1 + item.TaxRate));
                        item.TaxAmountLocal = AdjustmentHelper.RoundUp(badDebtReliefInv.MigratedReliefAmount * item.TaxRate / (1 + item.TaxRate));
                    }
                    item.SubAmount = item.Amount = badDebtReliefInv.MigratedReliefAmount - item.TaxAmount;
                    item.SubAmountLocal = item.AmountLocal = badDebtReliefInv.MigratedReliefAmount - item.TaxAmountLocal;

                    item.NetAmount = badDebtReliefInv.MigratedReliefAmount;
                    item.NetAmountLocal = badDebtReliefInv.MigratedReliefAmount;



                    // Both recovery totals in this branch use the same filter, so ItemOutstanding
                    // and Outstanding come out equal: the migrated relief amount less recoveries
                    // by other non-cancelled documents.
                    Decimal itemRepaid = this.Session.Query<BadDebtRecoverDetail>().Where(o => o.FromPastInvoice == badDebtReliefInv
                        && o.BadDebtRecover.Journal.Id != this.DocumentId
                        && o.BadDebtRecover.Journal.IsCancelled == false)
                        .Select(o => o.RecoverAmount).Sum();


                    item.ItemOutstanding = badDebtReliefInv.MigratedReliefAmount - itemRepaid;

                    Decimal repaid = this.Session.Query<BadDebtRecoverDetail>().Where(o => o.FromPastInvoice == badDebtReliefInv
                        && o.BadDebtRecover.Journal.Id != this.DocumentId
                        && o.BadDebtRecover.Journal.IsCancelled == false)
                        .Select(o => o.RecoverAmount).Sum();

                    item.Outstanding = badDebtReliefInv.MigratedReliefAmount - repaid;
                }


            }

        }
    }
}
