/*
 * Builds a creditor's list of imported-service tax lines that are still open, drawn from bill
 * lines, debit-note lines and journal lines, and then picks the ticked ones for write-off. The
 * constructor or the setters supply the creditor key and the current document. ReloadData reads
 * matched amounts and payments, leaving out the current document, subtracts them, and stores the
 * result in OutstandingItems. GetWriteOffItems works on that stored list, so ReloadData must run
 * before it.
 */
using System;
using DevExpress.Xpo;
using System.Collections.Generic;
using PelriNo.Common;

using System.Linq;

using PelriNo.Helpers;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.BO.AP
{
    [NonPersistent]
    public class ImportedServiceOutstandingItemsInquiry : PersistentBase, IAccountItemsInquiry
    {
        /// <summary>
        /// Null until ReloadData runs; each run replaces the whole list.
        /// </summary>
        private List<AccountOutstandingItem> _OutstandingItems;
        private DateTime _ToDate;
        /// <summary>
        /// Used as the key of a Creditors record, whose GL account filters the matched lines and
        /// the journal lines.
        /// </summary>
        private Guid _CompanyId;
        /// <summary>
        /// Matches and payments belonging to this document are left out, so its own amounts do not
        /// reduce what it can take.
        /// </summary>
        private Guid _CurrentDocumentId;
        public ImportedServiceOutstandingItemsInquiry(Session session) : base(session) { }
        public void SetDate(DateTime asOfDate)
        {
            this._ToDate = asOfDate;
        }
        public ImportedServiceOutstandingItemsInquiry(Session session, DateTime date, Guid companyId, Guid currentDocumentId) : base(session)
        {
            this._CompanyId = companyId;
            this._CurrentDocumentId = currentDocumentId;
            this._ToDate = date;
        }

        public Guid CompanyId { get { return _CompanyId; } set { _CompanyId = value; } }

        public Guid DocumentId { get { return _CurrentDocumentId; } set { _CurrentDocumentId = value; } }
        public List<AccountOutstandingItem> OutstandingItems { get { return _OutstandingItems; } }

        public void ReloadData()
        {
            var creditor = this.Session.GetObjectByKey<Creditors>(this._CompanyId);

            var imsMatchedLines = this.Session.Query<ImportedServiceMatchedDetails>()
                .Where(o => o.ImportedServiceMatched.GLAccount == creditor.GLAccount && o.ImportedServiceMatched.Payment != null && o.ImportedServiceMatched.Payment.Id != _CurrentDocumentId)
                .ToArray();
            // Sums matched amounts per source line Id, so a line matched by several payments shows
            // one total; for example 120 and 80 against one line give 200.
            var imsMatched = new Dictionary<Guid, decimal>();
            foreach (var imsMatchedLine in imsMatchedLines)
            {
                if (imsMatched.ContainsKey(imsMatchedLine.AccountItem.Id))
                    imsMatched[imsMatchedLine.AccountItem.Id] += imsMatchedLine.Amount;
                else
                    imsMatched.Add(imsMatchedLine.AccountItem.Id, imsMatchedLine.Amount);
            }

            // adjust by payment
            var payments = PelriNo.Helpers.KnockOffHelper.GetAllPayableSummary(this.Session, this._CurrentDocumentId);
            // Totals paid per paid-for Id, used to reduce a document's whole outstanding amount
            // rather than a single line.
            var paidDoc = new Dictionary<Guid, decimal>();
            foreach (var pay in payments)

            {
                if (paidDoc.ContainsKey(pay.PayForId))
                    paidDoc[pay.PayForId] += pay.TotalPaid;
                else
                    paidDoc.Add(pay.PayForId, pay.TotalPaid);
            }
            // A bill line counts only when it has an IMS tax code, a GL account and a positive net
            // amount, and its bill is not yet posted for imported service. ItemOutstanding is the
            // line's net less its matched total; Outstanding is the bill's net total less its
            // payments.
            var laBills = this.Session.Query<BillDetails>().Where(o =>
                        o.Bill.Creditor.Id == this._CompanyId
                        && o.GLAccount != null
                        && o.NetAmount > 0
                        && (int)o.TaxCode.TaxDescription == (int)TaxDescription.IMS
                        && o.Bill.IsImportedServicePosted == false
                )
                .OrderBy(o => o.Bill.DocDate).ThenBy(o => o.Bill.DocCode)
                .Select(o => new { Doc = o.Bill, Item = o, ItemOutstanding = !imsMatched.ContainsKey(o.Id) ? o.NetAmount : (o.NetAmount - imsMatched[o.Id]), Outstanding = !paidDoc.ContainsKey(o.Bill.Id) ? o.Bill.NetTotalAmount : (o.Bill.NetTotalAmount - paidDoc[o.Bill.Id]) }).ToList();
            var apdnAmount = this.Session.Query<APDNDetails>()
                .Where(o => o.APDN.Creditor.Id == this._CompanyId && o.GLAccount != null && o.NetAmount > 0 && (int)o.TaxCode.TaxDescription==(int)TaxDescription.IMS&&o.APDN.IsImportedServicePosted==false)
                .OrderBy(o => o.APDN.DocDate).ThenBy(o => o.APDN.DocCode)
                .Select(o => new { Doc = o.APDN, Item = o, ItemOutstanding = !imsMatched.ContainsKey(o.Id) ? o.NetAmount : (o.NetAmount - imsMatched[o.Id]), Outstanding = !paidDoc.ContainsKey(o.APDN.Id) ? o.APDN.NetTotalAmount : o.APDN.NetTotalAmount - paidDoc[o.APDN.Id] }).ToList();
            // Journal lines are chosen by the creditor's GL account rather than by creditor. They
            // use the foreign net credit for both the line and the outstanding figure, with
            // payments looked up by the line's own Id.
            var journals = this.Session.Query<JournalDetail>()
               .Where(o => o.GLAccount == creditor.GLAccount && o.GLAccount != null && o.NetCreditForeign > 0 && (int)o.TaxCode.TaxDescription==(int)TaxDescription.IMS&&o.Journal.IsImportedServicePosted==false)
               .OrderBy(o => o.Journal.DocDate).ThenBy(o => o.Journal.DocCode)
               .Select(o => new { Doc = o.Journal, Item = o, ItemOutstanding = !imsMatched.ContainsKey(o.Id) ? o.NetCreditForeign : (o.NetCreditForeign - imsMatched[o.Id]), Outstanding = !paidDoc.ContainsKey(o.Id) ? o.NetCreditForeign : (o.NetCreditForeign - paidDoc[o.Id]) }).ToList();

            // Keeps rows where both the line and its document still have an open amount, ordered
            // as bills, then debit notes, then journals, each by date and code. NetAmountLocal
            // converts the open amount at the document's rate to 2 places, halves away from zero;
            // for example 300 open at rate 4.25 gives 1275.00.
            this._OutstandingItems = laBills.Where(o => o.ItemOutstanding > 0 && o.Outstanding > 0).Select(o => new AccountOutstandingItem(o.Doc, o.Item, o.Outstanding, o.ItemOutstanding)
            {


                NetAmount = o.ItemOutstanding,
                NetAmountLocal = AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero),
            }).Concat(apdnAmount.Where(o => o.ItemOutstanding > 0 && o.Outstanding > 0).Select(o => new AccountOutstandingItem(o.Doc, o.Item, o.Outstanding, o.ItemOutstanding) {

                NetAmount = o.ItemOutstanding,
                NetAmountLocal = AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero) }))
                .Concat(journals.Where(o => o.ItemOutstanding > 0 && o.Outstanding > 0).Select(o => new AccountOutstandingItem(o.Doc, o.Item, o.Outstanding, o.ItemOutstanding) { NetAmount = o.ItemOutstanding, NetAmountLocal = AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero) })).ToList();


            



        }
        public IList<AccountOutstandingItem> GetWriteOffItems(object glaccountKey, object taxCodeKey)
        {
            // Only ticked items with a positive taken amount are returned.
            var tmp = this.OutstandingItems.Where(o => o.Checked && o.TakenAmt > 0).ToList();
            var creditor = this.Session.GetObjectByKey<Creditors>(this._CompanyId);
            TaxCodes taxCode = null;

            // A null or DBNull key leaves taxCode null.
            if (taxCodeKey != null && taxCodeKey != DBNull.Value)
                taxCode = this.Session.GetObjectByKey<TaxCodes>(taxCodeKey);
            foreach (var ix in tmp)
            {
                // Every returned item is booked to the creditor's GL account; items without a tax
                // code keep their TakenTaxCode unchanged.
                ix.TakenGLAccount = creditor.GLAccount;
                if (ix.TaxCode!=null)
                {
                    ix.TakenTaxCode = taxCode;
                    
                }
                
            }
            return tmp;
        }

        public bool IsInputTaxItems => true;
    }
}
