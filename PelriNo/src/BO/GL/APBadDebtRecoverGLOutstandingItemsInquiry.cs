/*
 * Lists the bad-debt relief lines on a creditor's account that still have an amount open for
 * recovery, for a non-persistent inquiry. On reload it first totals, per relieved journal detail,
 * the foreign debits already posted against it by other uncancelled journals. It then selects
 * uncancelled unpaid-purchase credit lines up to the to-date whose relief account matches the
 * creditor's GL account, and keeps those whose credit minus those recoveries is still positive.
 * Each kept item is then filled from its relief detail with amounts, tax, and per-line and
 * per-journal outstanding figures. Journals with id DocumentId are left out of every recovered
 * total.
 */
namespace PelriNo.BO.GL {
    using System.Linq;
    using System.Xml.Serialization;

    using DevExpress.Persistent.Base;
    using System;
    using DevExpress.Xpo;
    using PelriNo.BO.AP;
    [NonPersistent]
    public class APBadDebtRecoverGLOutstandingItemsInquiry : BadDebtRecoverGLOutstandingItemsInquiry {
        
        public APBadDebtRecoverGLOutstandingItemsInquiry(Session session) : base(session) { }

        public APBadDebtRecoverGLOutstandingItemsInquiry(Session session, DateTime date, Guid companyId, Guid currentDocumentId)
            : base(session, date, companyId, currentDocumentId) { }
        protected override void ReloadDataCore() {
            ReloadAPData();
        }
        private void ReloadAPData() {
            // The creditor is fetched by CompanyId; its GLAccount is what filters the relief lines
            // below.
            Creditors creditor = Session.GetObjectByKey<Creditors>(CompanyId);
            var recoveredDic = new System.Collections.Generic.Dictionary<Guid, decimal>();
            // Only positive foreign debits count as recoveries, grouped by the detail they
            // recover, so each key appears once in the dictionary.
            var recovered = new XPQuery<JournalDetail>(Session).Where(o => o.Journal.Id != DocumentId && o.Journal.IsCancelled == false && o.RecoveredJournalDetail != null && o.NetDebitForeign > 0)
                .GroupBy(o => o.RecoveredJournalDetail.Id)
                   .Select(g => new { DocId = g.Key, RecoveredAmount = g.Sum(m => m.NetDebitForeign) });
            foreach (var item in recovered) {
                recoveredDic.Add(item.DocId, item.RecoveredAmount);
            }
            // The join keeps only journal details that have a bad-debt relief detail; results run
            // by document date, then document code.
            var badDebts = from t1 in new XPQuery<JournalDetail>(Session)
                           join t2 in new XPQuery<BadDebtReliefDetail>(Session) on new { t1.Id } equals new { t2.JournalDetail.Id }
                           where t1.Journal.DocDate <= this._ToDate && t1.Journal.IsUnpaidPurchase == true && t1.GLAccount != null && t1.NetCreditForeign > 0
                           && t2.BadDebtRelief.GLAccount == creditor.GLAccount && t1.Journal.IsCancelled == false
                           orderby t1.Journal.DocDate, t1.Journal.DocCode
                           select new { Doc = t1.Journal, Item = t1, Outstanding = (recoveredDic.ContainsKey(t1.Id) ? t1.NetCreditForeign - recoveredDic[t1.Id] : t1.NetCreditForeign) };

            // The query is materialised before filtering, so the positive-outstanding test runs in
            // memory. For example, a credit of 500 with 200 recovered gives 300 and is kept, while
            // 500 recovered gives 0 and is dropped.
            _OutstandingItems = badDebts.ToList().Where(o => o.Outstanding > 0).Select(o => new AccountOutstandingItem(o.Doc, o.Item, o.Outstanding, o.Outstanding) {
                    IsTaxInclusive = IsBadDebtItemTaxInclusive(o.Item)
                }
            ).ToList();
            foreach (var item in _OutstandingItems) {
                Journal badDebtReliefJournal = (Journal)item.Doc;
                JournalDetail badDebtReliefJournalDetail = (JournalDetail)item.AccountItem;
                // When several relief details point at the same line, the first one returned
                // supplies the amounts.
                var badDebtReliefDetail = new XPQuery<BadDebtReliefDetail>(Session)
                            .Where(o => o.JournalDetail == badDebtReliefJournalDetail).FirstOrDefault();
                // Amount excludes tax while NetAmount includes it: relief 106 with tax 6 gives
                // Amount 100 and NetAmount 106.
                item.SubAmount = item.Amount = badDebtReliefDetail.ReliefAmount - badDebtReliefDetail.ReliefTaxAmount ;
                item.SubAmountLocal = item.AmountLocal = badDebtReliefDetail.ReliefAmountLocal - badDebtReliefDetail.ReliefTaxAmountLocal;
                item.TaxCode = badDebtReliefDetail.BadDebtRelief.TaxCode;
                item.TaxRate = badDebtReliefDetail.BadDebtRelief.TaxCode.TaxRate;
                item.TaxAmount = badDebtReliefDetail.ReliefTaxAmount;
                item.TaxAmountLocal = badDebtReliefDetail.ReliefTaxAmountLocal;
                item.NetAmount = badDebtReliefDetail.ReliefAmount;
                item.NetAmountLocal = badDebtReliefDetail.ReliefAmountLocal;

                // Relief booked for this one line in this relief journal.
                decimal badDebtReliefJournalReliefAmount =
                    new XPQuery<BadDebtReliefDetail>(Session)
                        .Where(o => o.BadDebtRelief.Journal == badDebtReliefJournal && o.JournalDetail == badDebtReliefJournalDetail)
                        .Select(o => o.ReliefAmount).Sum();
                // Recoveries taken from this one line by other uncancelled recover documents.
                decimal badDebtReliefJournalRecoverAmount =
                    new XPQuery<BadDebtRecoverDetail>(Session)
                        .Where(o => o.FromJournalDetail.Journal == badDebtReliefJournal && o.FromJournalDetail == badDebtReliefJournalDetail
                        && o.BadDebtRecover.Journal.Id != DocumentId && o.BadDebtRecover.Journal.IsCancelled == false)
                        .Select(o => o.RecoverAmount).Sum();
                // For example, 106 relieved less 40 recovered gives an ItemOutstanding of 66.
                item.ItemOutstanding = badDebtReliefJournalReliefAmount - badDebtReliefJournalRecoverAmount;
                // These sums cover every line of the relief journal, not just this item's line.
                decimal badDebtReliefAmount =
                    new XPQuery<BadDebtReliefDetail>(Session)
                        .Where(o => o.BadDebtRelief.Journal == badDebtReliefJournal)
                        .Select(o => o.ReliefAmount).Sum();
                decimal badDebtRecoverAmount =
                    new XPQuery<BadDebtRecoverDetail>(Session)
                        .Where(o => o.FromJournalDetail.Journal == badDebtReliefJournal
                        && o.BadDebtRecover.Journal.Id != DocumentId
                        && o.BadDebtRecover.Journal.IsCancelled == false
                        )
                        .Select(o => o.RecoverAmount).Sum();
                // This journal-level figure replaces the per-line Outstanding set at construction.
                item.Outstanding = badDebtReliefAmount - badDebtRecoverAmount;
            }
        }
    }
}
