/*
 * Builds, for one purchase document, the list of its creditor's deposit documents that still have
 * a balance left, and marks which of them the document already takes. A caller first sets one of
 * the five document properties; its setter copies the document's id, creditor, GL account,
 * knock-off amount, date and currency rate into shared fields. ReloadData then nets matched
 * payments and purchase deposit links against each deposit's net total and keeps the deposits with
 * a positive balance. It then calls LoadCurrentKnockOffInfo to fill in the amounts already taken.
 * GetDepositItems afterwards returns the items that are selected.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;
using System;
using System.Linq;
using System.Collections.Generic;
using PelriNo.BO.Purchase;
using PelriNo.Common;

namespace PelriNo.BO.AP {
    /// <summary>
    /// NonPersistent means XPO maps no table for this class; the session is used only to run the
    /// queries below.
    /// </summary>
    [NonPersistent]
    public class APDepositInquiry : PersistentBase {
        public APDepositInquiry(Session session) : base(session) {
        }

        private List<APDepositOutstandingItem> _OutstandingItems;
        /// <summary>
        /// Ids of the source purchase orders and goods received notes reached through the current
        /// document's detail transfer links. Rebuilt by LoadPurchaseTransferInfo on each
        /// ReloadData, and null until the first reload.
        /// </summary>
        private List<Guid> _PurchaseDoc;
        /// <summary>
        /// Id of the document being edited; matched payments made against it are left out of the
        /// consumed totals so that its own takings still show as available.
        /// </summary>
        private Guid _CurrentDocumentId;
        private Guid _CompanyId;
        private Guid _GLAccountId;
        /// <summary>
        /// Copied into every outstanding item's InvAmount by ReloadData.
        /// </summary>
        private decimal _KnockOffAmount;
        /// <summary>
        /// True only when the source is a purchase order or goods received note; the invoice, bill
        /// and cash purchase setters set it false.
        /// </summary>
        private bool _IsPOGRN;
        private DateTime _InvDate;
        private decimal _InvCurrencyRate;

        private PurchaseOrders _PurchaseOrder;
        /// <summary>
        /// Setting this overwrites every shared field, so the value must not be null and must have
        /// a creditor with a GL account. Other document properties are not cleared; when several
        /// are set, the branch order in the Load methods decides which one is used.
        /// </summary>
        public PurchaseOrders PurchaseOrder {
            get => _PurchaseOrder;
            set {
                _PurchaseOrder = value;
                _CurrentDocumentId = _PurchaseOrder.Id;
                _CompanyId = _PurchaseOrder.Creditor.Id;
                _GLAccountId = _PurchaseOrder.Creditor.GLAccount.Id;
                // Only lines whose tax code is IMSVT count, and lines with no tax code are
                // skipped. For example, IMSVT lines of 100 and 50 plus a line of 30 under another
                // code give 150.
                _KnockOffAmount = _PurchaseOrder.PurchaseOrderDetailsCollection.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == PelriNo.Common.TaxDescription.IMSVT).Sum(o => o.NetAmount);
                _IsPOGRN = true;
                _InvDate = _PurchaseOrder.PurchaseOrderDate;
                _InvCurrencyRate = _PurchaseOrder.CurrencyRate;
            }
        }

        private GoodsReceivedNotes _GRN;
        public GoodsReceivedNotes GRN {
            get => _GRN;
            set {
                _GRN = value;
                _CurrentDocumentId = _GRN.Id;
                _CompanyId = _GRN.Creditor.Id;
                _GLAccountId = _GRN.Creditor.GLAccount.Id;
                _KnockOffAmount = _GRN.GoodsReceivedNoteDetailsCollection.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == PelriNo.Common.TaxDescription.IMSVT).Sum(o => o.NetAmount);
                // A goods received note counts as PO/GRN too, so its items get IsPOGRN true.
                _IsPOGRN = true;
                _InvDate = _GRN.GoodsReceivedNoteDate;
                _InvCurrencyRate = _GRN.CurrencyRate;
            }
        }

        private PurchaseInvoices _PurchaseInvoice;
        public PurchaseInvoices PurchaseInvoice {
            get => _PurchaseInvoice;
            set {
                _PurchaseInvoice = value;
                _CurrentDocumentId = _PurchaseInvoice.Id;
                _CompanyId = _PurchaseInvoice.Creditor.Id;
                _GLAccountId = _PurchaseInvoice.Creditor.GLAccount.Id;
                _KnockOffAmount = _PurchaseInvoice.PurchaseInvoiceDetailsCollection.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == PelriNo.Common.TaxDescription.IMSVT).Sum(o => o.NetAmount);
                _IsPOGRN = false;
                _InvDate = _PurchaseInvoice.PurchaseInvoiceDate;
                _InvCurrencyRate = _PurchaseInvoice.CurrencyRate;
            }
        }

        private Bills _Bill;
        public Bills Bill {
            get => _Bill;
            set {
                _Bill = value;
                _CurrentDocumentId = _Bill.Id;
                // A bill may have no creditor; in that case the company and GL account keep
                // whatever they held before, and the deposit and matching queries filter on those
                // values.
                if (_Bill.Creditor != null) {
                    _CompanyId = _Bill.Creditor.Id;
                    _GLAccountId = _Bill.Creditor.GLAccount.Id;
                }
                _KnockOffAmount = _Bill.Details.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == PelriNo.Common.TaxDescription.IMSVT).Sum(o => o.NetAmount);
                _IsPOGRN = false;
                _InvDate = _Bill.DocDate;
                _InvCurrencyRate = _Bill.CurrencyRate;
            }
        }

        private CashPurchases _CP;
        public CashPurchases CashPurchase {
            get => _CP;
            set {
                _CP = value;
                _CurrentDocumentId = _CP.Id;
                _CompanyId = _CP.Creditor.Id;
                _GLAccountId = _CP.Creditor.GLAccount.Id;
                _KnockOffAmount = _CP.CashPurchaseDetailsCollection.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == PelriNo.Common.TaxDescription.IMSVT).Sum(o => o.NetAmount);
                _IsPOGRN = false;
                _InvDate = _CP.CashPurchaseDate;
                _InvCurrencyRate = _CP.CurrencyRate;
            }
        }

        public List<APDepositOutstandingItem> OutstandingItems {
            get => _OutstandingItems;
        }

        /// <summary>
        /// Returns an empty list before ReloadData. Otherwise it returns items that are checked
        /// with a positive taken amount, plus items whose HiddenChecked flag, set at load time, is
        /// still on while the taken amount is now zero.
        /// </summary>
        public IList<APDepositOutstandingItem> GetDepositItems() {
            if (_OutstandingItems == null) return new List<APDepositOutstandingItem>();
            var rtn = _OutstandingItems.Where(o => (o.Checked == true && o.TakenAmt > 0) || (o.HiddenChecked == true && o.TakenAmt == 0)).ToList();
            return rtn;
        }

        /// <summary>
        /// Pairs a deposit with its remaining balance; Outstanding starts at the deposit's
        /// NetTotalAmount and is reduced in ReloadData.
        /// </summary>
        private class DepositDocInquiryResult {
            public APDeposits Deposit { get; set; }
            public decimal Outstanding { get; set; }
        }

        public void ReloadData() {

            #region Deposit Docs matching data

            // Maps each payment id to the total of non-cancelled matched payments on the same GL
            // account against documents other than the current one. Example: deposit D matched 40
            // to invoice A and 60 to invoice B, with A current, maps to 60.
            var _matchedDatas = Session.Query<APMatchedData>()
                .Where(m => m.IsCancelled == false && m.PayForId != _CurrentDocumentId && m.GLAccount.Id == _GLAccountId)
                    .GroupBy(m => m.PaymentId)
                    .Select(g => new { PaymentId = g.Key, TotalPaid = g.Sum(m => m.Payment) })
                .ToDictionary(o => o.PaymentId, o => o.TotalPaid);

            #endregion

            #region Purchase Deposit Transfers

            // When the current PO or GRN has been transferred onward (TransferToInfo set), its own
            // deposit links are subtracted from the consumed total, which frees that amount again.
            // Only deposits already in the dictionary are adjusted.
            foreach (var dtl in Session.Query<PurchaseDepositLink>().Where(o =>
                (o.PurchaseOrder != null && o.PurchaseOrder.IsCancelled == false && o.PurchaseOrder.Id == _CurrentDocumentId && !string.IsNullOrEmpty(o.PurchaseOrder.TransferToInfo)) ||
                (o.GoodsReceivedNote != null && o.GoodsReceivedNote.IsCancelled == false && o.GoodsReceivedNote.Id == _CurrentDocumentId && !string.IsNullOrEmpty(o.GoodsReceivedNote.TransferToInfo)))
                .Select(o => new { Deposit = o })
            .ToList()) {
                if (_matchedDatas.ContainsKey(dtl.Deposit.Deposit.Id))
                    _matchedDatas[dtl.Deposit.Deposit.Id] = _matchedDatas[dtl.Deposit.Deposit.Id] - dtl.Deposit.DepositAmount;
            }

            #endregion

            // Must run before the next query, because that query reads _PurchaseDoc.
            LoadPurchaseTransferInfo();

            #region Purchase Deposit Transfers

            // Adds the deposit amounts linked to other open, non-transferred POs or GRNs that are
            // neither the current document nor one of its sources. A deposit that is missing gets
            // a new entry. Example: D at 60 plus a 25 link on another PO becomes 85.
            foreach (var dtl in Session.Query<PurchaseDepositLink>().Where(o =>
            (o.GoodsReceivedNote == null && o.PurchaseOrder != null && o.PurchaseOrder.IsCancelled == false && string.IsNullOrEmpty(o.PurchaseOrder.TransferToInfo) && o.PurchaseOrder.Id != _CurrentDocumentId && !_PurchaseDoc.Contains(o.PurchaseOrder.Id)) ||
            (o.PurchaseOrder == null && o.GoodsReceivedNote != null && o.GoodsReceivedNote.IsCancelled == false && string.IsNullOrEmpty(o.GoodsReceivedNote.TransferToInfo) && o.GoodsReceivedNote.Id != _CurrentDocumentId && !_PurchaseDoc.Contains(o.GoodsReceivedNote.Id)) ||
            (o.PurchaseOrder != null && o.PurchaseOrder.IsCancelled == false && string.IsNullOrEmpty(o.PurchaseOrder.TransferToInfo) && o.PurchaseOrder.Id != _CurrentDocumentId && !_PurchaseDoc.Contains(o.PurchaseOrder.Id) && o.GoodsReceivedNote != null && o.GoodsReceivedNote.IsCancelled == false && string.IsNullOrEmpty(o.GoodsReceivedNote.TransferToInfo) && o.GoodsReceivedNote.Id != _CurrentDocumentId && !_PurchaseDoc.Contains(o.GoodsReceivedNote.Id))
            )
            .Select(o => new { Deposit = o })
            .ToList()) {
                if (_matchedDatas.ContainsKey(dtl.Deposit.Deposit.Id))
                    _matchedDatas[dtl.Deposit.Deposit.Id] = _matchedDatas[dtl.Deposit.Deposit.Id] + dtl.Deposit.DepositAmount;
                else _matchedDatas.Add(dtl.Deposit.Deposit.Id, dtl.Deposit.DepositAmount);
            }
            #endregion

            #region Depoit Doc Inquiry

            // Candidate deposits are the current creditor's non-cancelled deposit documents that
            // have the IMSVT tax code.
            var _filteredDepositDocs = Session.Query<APDeposits>().Where(o =>
                o.Creditor.Id == _CompanyId && o.IsDepositDoc == true &&
                o.TaxCode != null && o.TaxCode.TaxDescription == PelriNo.Common.TaxDescription.IMSVT &&
                o.IsCancelled == false
                )
                .Select(o => new DepositDocInquiryResult() { Deposit = o, Outstanding = o.NetTotalAmount })
            .ToList();

            foreach (var o in _filteredDepositDocs) {
                // Example: a net total of 200 less a consumed 85 leaves 115 outstanding. Deposits
                // with no entry keep their full net total.
                if (_matchedDatas.ContainsKey(o.Deposit.Id)) o.Outstanding -= _matchedDatas[o.Deposit.Id];
            }

            #endregion

            // Deposits with a zero or negative balance are dropped. Every kept item carries the
            // current document's knock-off amount, PO/GRN flag, date and rate.
            _OutstandingItems = _filteredDepositDocs.Where(o => o.Outstanding > 0.0M).Select(o => new APDepositOutstandingItem(o.Deposit, o.Outstanding) { InvAmount = _KnockOffAmount, IsPOGRN = _IsPOGRN, InvDate = _InvDate, InvCurrencyRate = _InvCurrencyRate }).ToList();

            #region Current Document Knock Off

            // Runs last because it edits the items just built; deposits that were dropped above
            // are skipped there.
            LoadCurrentKnockOffInfo();

            #endregion
        }

        /// <summary>
        /// Collects distinct ids: POs reached from GRN lines, or GRNs and POs reached from invoice
        /// or cash purchase lines. For a PO or a bill the list stays empty. GetObjectByKey loads
        /// each header by its id before the id is recorded.
        /// </summary>
        private void LoadPurchaseTransferInfo() {
            _PurchaseDoc = new List<Guid>();
            if (this.GRN != null) {
                foreach (GoodsReceivedNoteDetails l in this.GRN.GoodsReceivedNoteDetailsCollection) {
                    if (l.TransferLink != null) {
                        if (l.TransferLink.PurchaseOrderDetail != null) {
                            PurchaseOrders _po = Session.GetObjectByKey<PurchaseOrders>(l.TransferLink.PurchaseOrderDetail.PurchaseOrder.Id);
                            if (!_PurchaseDoc.Contains(_po.Id)) _PurchaseDoc.Add(_po.Id);
                        }
                    }
                }
            } else if (this.PurchaseInvoice != null) {
                foreach (PurchaseInvoiceDetails l in this.PurchaseInvoice.PurchaseInvoiceDetailsCollection) {
                    if (l.TransferLink != null) {
                        if (l.TransferLink.GoodsReceivedNoteDetail != null) {
                            GoodsReceivedNotes _grn = Session.GetObjectByKey<GoodsReceivedNotes>(l.TransferLink.GoodsReceivedNoteDetail.GoodsReceivedNote.Id);
                            if (!_PurchaseDoc.Contains(_grn.Id)) _PurchaseDoc.Add(_grn.Id);
                        }
                        if (l.TransferLink.PurchaseOrderDetail != null) {
                            PurchaseOrders _po = Session.GetObjectByKey<PurchaseOrders>(l.TransferLink.PurchaseOrderDetail.PurchaseOrder.Id);
                            if (!_PurchaseDoc.Contains(_po.Id)) _PurchaseDoc.Add(_po.Id);
                        }
                    }
                }
            } else if (this.CashPurchase != null) {
                foreach (CashPurchaseDetails l in this.CashPurchase.CashPurchaseDetailsCollection) {
                    if (l.TransferLink != null) {
                        if (l.TransferLink.GoodsReceivedNoteDetail != null) {
                            GoodsReceivedNotes _grn = Session.GetObjectByKey<GoodsReceivedNotes>(l.TransferLink.GoodsReceivedNoteDetail.GoodsReceivedNote.Id);
                            if (!_PurchaseDoc.Contains(_grn.Id)) _PurchaseDoc.Add(_grn.Id);
                        }
                        if (l.TransferLink.PurchaseOrderDetail != null) {
                            PurchaseOrders _po = Session.GetObjectByKey<PurchaseOrders>(l.TransferLink.PurchaseOrderDetail.PurchaseOrder.Id);
                            if (!_PurchaseDoc.Contains(_po.Id)) _PurchaseDoc.Add(_po.Id);
                        }
                    }
                }
            }
        }

        private void LoadCurrentKnockOffInfo() {
            // For a PO, taken amounts come from the PO's own deposit links.
            if (this.PurchaseOrder != null) {
                foreach (var dtl in Session.Query<PurchaseDepositLink>().Where(o =>
                     (o.PurchaseOrder != null && o.PurchaseOrder.IsCancelled == false && o.PurchaseOrder.Id == _CurrentDocumentId))
                    .Select(o => new { Deposit = o })
                    .ToList()) {
                    // Each deposit appears at most once in the list, since the candidate query
                    // returns one row per deposit. If several links name the same deposit, the
                    // last one processed sets TakenAmt.
                    var existingItem = _OutstandingItems.Where(o => o.Doc.Id == dtl.Deposit.Deposit.Id).SingleOrDefault();
                    if (existingItem == null) continue;
                    existingItem.TakenAmt = dtl.Deposit.DepositAmount;
                    // Both flags are set together, and they are true only for a positive amount;
                    // GetDepositItems later compares them.
                    existingItem.HiddenChecked = existingItem.Checked = dtl.Deposit.DepositAmount > 0;
                    // A link that also names a GRN, or a PO with any line whose Transferred is
                    // above zero, marks the item as transferred.
                    if (dtl.Deposit.GoodsReceivedNote != null) existingItem.IsTransferred = true;
                    else if (dtl.Deposit.PurchaseOrder != null) {
                        if (dtl.Deposit.PurchaseOrder.PurchaseOrderDetailsCollection.Where(o => o.Transferred > 0).Count() > 0)
                            existingItem.IsTransferred = true;
                    }
                }
            } else if (this.GRN != null) {
                // For a GRN, links on its source POs and on the GRN itself both count.
                foreach (var dtl in Session.Query<PurchaseDepositLink>().Where(o =>
                     (o.PurchaseOrder != null && o.PurchaseOrder.IsCancelled == false && _PurchaseDoc.Contains(o.PurchaseOrder.Id)) ||
                     (o.GoodsReceivedNote != null && o.GoodsReceivedNote.IsCancelled == false && o.GoodsReceivedNote.Id == _CurrentDocumentId))
                    .Select(o => new { Deposit = o })
                    .ToList()) {
                    var existingItem = _OutstandingItems.Where(o => o.Doc.Id == dtl.Deposit.Deposit.Id).SingleOrDefault();
                    if (existingItem == null) continue;
                    existingItem.TakenAmt = dtl.Deposit.DepositAmount;
                    existingItem.HiddenChecked = existingItem.Checked = dtl.Deposit.DepositAmount > 0;
                    // A deposit that came in through a source PO is marked transferred. A link on
                    // the GRN itself is marked transferred only when one of the GRN's lines has
                    // been transferred onward.
                    if (dtl.Deposit.PurchaseOrder != null && _PurchaseDoc.Contains(dtl.Deposit.PurchaseOrder.Id))
                        existingItem.IsTransferred = true;
                    else if (dtl.Deposit.GoodsReceivedNote != null) {
                        if (dtl.Deposit.GoodsReceivedNote.GoodsReceivedNoteDetailsCollection.Where(o => o.Transferred > 0).Count() > 0)
                            existingItem.IsTransferred = true;
                    }
                }
            } else if (this.PurchaseInvoice != null || this.Bill != null || this.CashPurchase != null) {
                // For an invoice, bill or cash purchase, matched payments against this document
                // give the taken amounts.
                foreach (var dtl in Session.Query<APMatchedData>().Where(o => o.IsCancelled == false && o.PayForId == _CurrentDocumentId)
                    .Select(o => new { Payment = o })
                    .ToList()) {
                    var existingItem = _OutstandingItems.Where(o => o.Doc.Id == dtl.Payment.PaymentId).SingleOrDefault();
                    if (existingItem == null) continue;
                    existingItem.TakenAmt = dtl.Payment.Payment;
                    existingItem.HiddenChecked = existingItem.Checked = dtl.Payment.Payment > 0;
                    // The forex posting date is copied only for items that end up checked.
                    if (existingItem.Checked)
                        existingItem.ForexPostingDate = dtl.Payment.ForexPostingDate;
                }

                // Deposit links on the source POs or GRNs are applied after the matched payments,
                // so they overwrite TakenAmt and the flags for the same deposit.
                foreach (var dtl in Session.Query<PurchaseDepositLink>().Where(o =>
                     (o.PurchaseOrder != null && o.PurchaseOrder.IsCancelled == false && _PurchaseDoc.Contains(o.PurchaseOrder.Id)) ||
                     (o.GoodsReceivedNote != null && o.GoodsReceivedNote.IsCancelled == false && _PurchaseDoc.Contains(o.GoodsReceivedNote.Id)))
                    .Select(o => new { Deposit = o })
                    .ToList()) {
                    var existingItem = _OutstandingItems.Where(o => o.Doc.Id == dtl.Deposit.Deposit.Id).SingleOrDefault();
                    if (existingItem == null) continue;
                    existingItem.TakenAmt = dtl.Deposit.DepositAmount;
                    existingItem.HiddenChecked = existingItem.Checked = dtl.Deposit.DepositAmount > 0;
                    // Deposits reached through a source document are marked transferred.
                    if ((dtl.Deposit.PurchaseOrder != null && _PurchaseDoc.Contains(dtl.Deposit.PurchaseOrder.Id)) ||
                        (dtl.Deposit.GoodsReceivedNote != null && _PurchaseDoc.Contains(dtl.Deposit.GoodsReceivedNote.Id)))
                        existingItem.IsTransferred = true;
                }
            }
        }
    }
}
