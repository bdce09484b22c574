/*
 * Lists bad-debt credit note lines for one debtor, or for every debtor when the debtor id is
 * empty, that are still open to recovery up to a cutoff date. ReloadData first gathers the amounts
 * already recovered by debit note lines in other documents. It then loads the qualifying credit
 * note lines, subtracts those amounts per line and per note, and stores the non-negative rows in
 * OutstandingItems. GetWriteOffItems works on that stored list, so ReloadData must run first. It
 * picks the ticked rows with a positive taken amount and stamps a chosen GL account and tax code
 * on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.Base;
using PelriNo.BO.SharedPart;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.BO.AR
{
    class InqueryResult
    {
        public InqueryResult(Type objectType, Guid objectKey, Guid docId, Guid knockoffRefId, decimal totalAmountPayable, decimal detailAmountPayable)
        {
            this.ObjectType = objectType;
            this.DetailItemId = objectKey;
            this.DocId = docId;
            this.KnockoffRefId = knockoffRefId;
            this.AmountPayable = totalAmountPayable;
            this.ItemOutstanding = detailAmountPayable;
            // Outstanding starts at the whole payable amount, while ItemOutstanding keeps the
            // detail's own share.
            this.Outstanding = this.AmountPayable;
        }
        public Type ObjectType { get; private set; }
        public Guid DetailItemId { get; private set; }
        public Guid DocId { get; private set; }
        public Guid KnockoffRefId { get; private set; }
        public decimal AmountPayable { get; private set; }
        public decimal ItemOutstanding { get; set; }
        public decimal Outstanding { get; set; }
    }

    class ReliefSummary
    {
        public Guid KnockoffRefId { get; set; }
        public decimal TotalReliefAmount { get; set; }
        public decimal TotalReliefAmountLocal { get; set; }
        public decimal TotalReliefTaxAmountLocal { get; set; }
    }

    class ReliefDetailResult
    {
        public ReliefDetailResult(Guid detailItemId, Guid knockoffRefId,decimal reliefAmount, decimal reliefAmountLocal)
        {
            this.DetailItemId = detailItemId;
            this.KnockoffRefId = knockoffRefId;
            this.ReliefAmount = reliefAmount;
            this.ReliefAmountLocal = reliefAmountLocal;
        }
        public Guid DetailItemId { get; private set; }
        public Guid KnockoffRefId { get; private set; }
        public decimal ReliefAmount { get; private set; }
        public decimal ReliefAmountLocal { get; private set; }
    }
    /// <summary>
    /// Marked NonPersistent, so XPO does not store it; the session is used only to run queries and
    /// load objects by key.
    /// </summary>
    [NonPersistent]
    public class ARBadDebtRecoverOutstandingItemsInquiry : PersistentBase, IAccountItemsInquiry
    {
        public ARBadDebtRecoverOutstandingItemsInquiry(Session session) : base(session) { }
        List<AccountOutstandingItem> _OutstandingItems;
        /// <summary>
        /// Cutoff for credit note dates; SetDate or the constructor sets it, and a change only
        /// matters at the next ReloadData.
        /// </summary>
        DateTime _ToDate;
        Guid _DeborId;
        Guid _CurrentDocumentId;

        public void SetDate(DateTime asOfDate)
        {
            this._ToDate = asOfDate;
        }

        public ARBadDebtRecoverOutstandingItemsInquiry(Session session, DateTime date, Guid debtorId, Guid currentDocumentId) : base(session)
        {
            _DeborId = debtorId;
            _CurrentDocumentId = currentDocumentId;
            _ToDate = date;
        }
        /// <summary>
        /// Gets and sets the debtor id used as the filter; Guid.Empty makes ReloadData include all
        /// debtors.
        /// </summary>
        public Guid CompanyId
        {
            get { return _DeborId; }
            set
            {
                _DeborId = value;
            }
        }
        /// <summary>
        /// The document being edited, whose own debit note lines are left out of the recovered
        /// sums.
        /// </summary>
        public Guid DocumentId
        {
            get { return _CurrentDocumentId; }
            set
            {
                _CurrentDocumentId = value;
            }
        }

        public List<AccountOutstandingItem> OutstandingItems { get { return _OutstandingItems; } }

        public void ReloadData()
        {
            // Debit note lines of other documents that point at a recovered credit note line, so
            // the current document's own recoveries are not subtracted from what it can still
            // recover.
            var xAmIQuery = Session.Query<ARDNDetails>().Where(o => o.ARDN.Id != _CurrentDocumentId && o.RecoveredARCNDetail != null);
            var items = xAmIQuery.Select(o => new { DetailItemId = o.RecoveredARCNDetail.Id, DocId = o.RecoveredARCNDetail.ARCN.Id, RecoveredAmount = o.NetAmount })
                                 .ToList();

            // Loads positive, uncancelled bad-debt credit note lines that have a GL account and
            // are dated on or before the cutoff, oldest first and then by document code.
            var xQr = Session.Query<ARCNDetails>()
                                                        .Where(o => o.ARCN.Debtor.Id == _DeborId || _DeborId == Guid.Empty)
                                                        .Where(o => o.ARCN.DocDate <= _ToDate)
                                                        .Where(o => o.ARCN.IsBadDebt == true)
                                                        .Where(o => o.GLAccount != null)
                                                        .Where(o => o.NetAmount > 0)
                                                        .Where(o => o.ARCN.IsCancelled == false)
                                                        
                                                        .OrderBy(o => o.ARCN.DocDate)
                                                        .ThenBy(o=>o.ARCN.DocCode)
                                                        .Select(o => new BadDebtItemResult 
                                                        { DetailItemId = o.Id,
                                                          DocId = o.ARCN.Id,
                                                          Doc = o.ARCN,
                                                          Item = o,
                                                          Outstanding = o.ARCN.DueAmount,
                                                          ItemOutstanding = o.NetAmount })
                                                        .ToList();
            // Outstanding and ItemOutstanding are reduced here by the sums recovered from debit
            // notes, per line and per credit note. A line or note with no recovering debit note
            // keeps its full amount.
            foreach(var i in xQr)
            {
                // Example: a note with DueAmount 1000 has a 600 line, and debit notes recover 200
                // on that line and 100 on another line of the same note, giving ItemOutstanding
                // 400 and Outstanding 700.
                i.ItemOutstanding = i.ItemOutstanding - items.Where(o=>o.DetailItemId == i.DetailItemId).Sum(o => o.RecoveredAmount);
                i.Outstanding = i.Outstanding - items.Where(o => o.DocId== i.DocId).Sum(o => o.RecoveredAmount);
            }

            // This keeps every row whose remaining outstanding amount is not below zero.
            _OutstandingItems = xQr.Where(o => o.Outstanding >= 0).Select(o => new AccountOutstandingItem(o.Doc, o.Item, o.Outstanding, o.ItemOutstanding)).ToList();
        }

        public IList<AccountOutstandingItem> GetWriteOffItems(object glaccountKey, object taxCodeKey)
        {
            // Only rows the user ticked with a taken amount above zero are returned.
            var oitems = _OutstandingItems.Where(o => o.Checked == true && o.TakenAmt > decimal.Zero).ToList();

            GLAccount glAccount = null;
            // A null or DBNull key leaves the account null, and every returned row then gets a
            // null TakenGLAccount.
            if ((glaccountKey != null) && (!glaccountKey.Equals(DBNull.Value)))
                glAccount = Session.GetObjectByKey<GLAccount>(glaccountKey);

            TaxCodes xTaxCode = null;
            if ((taxCodeKey != null) && (!taxCodeKey.Equals(DBNull.Value)))
                xTaxCode = Session.GetObjectByKey<TaxCodes>(taxCodeKey);

            foreach (var oitem in oitems)
            {
                oitem.TakenGLAccount = glAccount;

                // Rows without a tax code or with zero tax keep their TakenTaxCode as it was.
                if ((oitem.TaxCode != null) && (oitem.TaxAmount != 0))
                {
                    oitem.TakenTaxCode = xTaxCode;
                }
            }

            return oitems;
        }

        public bool IsInputTaxItems
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Mutable row from the credit note query, so ReloadData can lower its amounts in place before
    /// converting it.
    /// </summary>
    class BadDebtItemResult
    {
        public Guid DetailItemId { get; set; }
        public Guid DocId { get; set; }
        public IAccountDoc Doc { get; set; }
        public ITaxableAccountDetailItem Item { get; set; }
        public decimal Outstanding { get; set; }
        public decimal ItemOutstanding { get; set; }
    }
}
