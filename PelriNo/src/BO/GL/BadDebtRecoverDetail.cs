/*
 * Models one line of a bad-debt recovery, plus an abstract inquiry over outstanding items for such
 * recoveries. Each BadDebtRecoverDetail belongs to a BadDebtRecover header and points to its
 * source document through one of four delayed references. The Doc and AccountItemId properties
 * resolve those references in a fixed priority order. Amounts are stored once and exposed through
 * three interfaces: tax code, rate and GL account come from the header, while description, project
 * and position come from the linked JournalDetail. The inquiry keeps a protected list of
 * outstanding items, hands reloading to the subclass's ReloadDataCore, and stamps a chosen GL
 * account and tax code onto the checked items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using System.ComponentModel;
using PelriNo.Common;
using PelriNo.Interfaces;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// Both tax interfaces report tax-inclusive, so RecoverAmount is treated as a gross figure that
    /// already contains RecoverTaxAmount.
    /// </summary>
    public class BadDebtRecoverDetail : XPBaseObject, ITaxableAccountDetailItem, IAccountDetailItem, ISSTBadDebtRecover
    {
        private decimal _RecoverTaxAmountLocal;
        private decimal _RecoverTaxAmount;
        private decimal _RecoverAmountLocal;
        private decimal _RecoverAmount;
        private Guid _Id;
        private BadDebtRecover _BadDebtRecover;
        private JournalDetail _JournalDetail;

        public BadDebtRecoverDetail(Session session) : base(session) { }

        /// <summary>
        /// Delayed reference to the journal line being recovered; XPO loads it only on first
        /// access. It outranks the other three From links in both Doc and AccountItemId.
        /// </summary>
        [Persistent("FromJournalDetailId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Delayed]
        public JournalDetail FromJournalDetail
        {
            get { return GetDelayedPropertyValue<JournalDetail>("FromJournalDetail"); }
            set { SetDelayedPropertyValue<JournalDetail>("FromJournalDetail", value); }
        }

        /// <summary>
        /// One of the four alternative source links; it is consulted only when FromJournalDetail
        /// yields nothing.
        /// </summary>
        [Persistent("FromPastInvoiceId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Delayed]
        public PelriNo.BO.AR.PastInvoices FromPastInvoice
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AR.PastInvoices>("FromPastInvoice"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AR.PastInvoices>("FromPastInvoice", value); }
        }

        /// <summary>
        /// Set for receipt-type AR transactions by SetRecoverItem, or by AccountItemId when the key
        /// matches a Receipt.
        /// </summary>
        [Persistent("FromReceiptId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Delayed]
        public Receipt FromReceipt
        {
            get { return GetDelayedPropertyValue<Receipt>("FromReceipt"); }
            set { SetDelayedPropertyValue<Receipt>("FromReceipt", value); }
        }

        [Persistent("FromARCNId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Delayed]
        public PelriNo.BO.AR.ARCN FromARCN
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AR.ARCN>("FromARCN"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AR.ARCN>("FromARCN", value); }
        }

        [Key(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        /// <summary>
        /// Resolves the originating taxable document. When FromJournalDetail is set, its BD links
        /// are tried in the written order and the first non-null one wins. For example, a detail
        /// with both BDInvoiceDetail and BDPastInvoice returns the invoice. If none is set,
        /// resolution continues with FromPastInvoice, FromReceipt and FromARCN, and the result is
        /// null when all are empty.
        /// </summary>
        [NonPersistent]
        public ITaxableAccountDoc Doc
        {
            get
            {
                JournalDetail fromDetail = FromJournalDetail;
                if (fromDetail != null)
                {
                    if (fromDetail.BDJournalDetail != null) return fromDetail.BDJournalDetail.Journal;
                    if (fromDetail.BDAPDNDetail != null) return fromDetail.BDAPDNDetail.APDN;
                    if (fromDetail.BDARDNDetail != null) return fromDetail.BDARDNDetail.ARDN;
                    if (fromDetail.BDBillDetail != null) return fromDetail.BDBillDetail.Bill;
                    if (fromDetail.BDInvoiceDetail != null) return fromDetail.BDInvoiceDetail.Invoice;
                    if (fromDetail.BDPastInvoice != null) return fromDetail.BDPastInvoice;
                    if (fromDetail.BDPastARDN != null) return fromDetail.BDPastARDN;
                    if (fromDetail.BDPastBill != null) return fromDetail.BDPastBill;
                    if (fromDetail.BDPastAPDN != null) return fromDetail.BDPastAPDN;
                    if (fromDetail.BDBill != null) return fromDetail.BDBill;
                }
                if (FromPastInvoice != null) return FromPastInvoice;
                if (FromReceipt != null) return FromReceipt;
                if (FromARCN != null) return FromARCN;
                return null;
            }
        }

        /// <summary>
        /// Owning header. Tax code, tax rate and GL account for the interface members are read from
        /// it, so they are null or zero while it is unset.
        /// </summary>
        [Association("BadDebtRecover-BadDebtRecoverDetail")]
        [Persistent("BadDebtRecoverId")]
        public BadDebtRecover BadDebtRecover
        {
            get { return _BadDebtRecover; }
            set { SetPropertyValue<BadDebtRecover>("BadDebtRecover", ref _BadDebtRecover, value); }
        }

        /// <summary>
        /// Separate from FromJournalDetail: this link supplies the description, reference, project,
        /// department, cost centre, position, tax class and the IDocBase Doc used by the
        /// interfaces.
        /// </summary>
        [Persistent("JournalDetailId")]
        public JournalDetail JournalDetail
        {
            get { return _JournalDetail; }
            set { SetPropertyValue<JournalDetail>("JournalDetail", ref _JournalDetail, value); }
        }

        public decimal RecoverAmount
        {
            get { return _RecoverAmount; }
            set { SetPropertyValue("RecoverAmount", ref _RecoverAmount, value); }
        }

        public decimal RecoverAmountLocal
        {
            get { return _RecoverAmountLocal; }
            set { SetPropertyValue("RecoverAmountLocal", ref _RecoverAmountLocal, value); }
        }

        public decimal RecoverTaxAmount
        {
            get { return _RecoverTaxAmount; }
            set { SetPropertyValue("RecoverTaxAmount", ref _RecoverTaxAmount, value); }
        }

        public decimal RecoverTaxAmountLocal
        {
            get { return _RecoverTaxAmountLocal; }
            set { SetPropertyValue("RecoverTaxAmountLocal", ref _RecoverTaxAmountLocal, value); }
        }

        /// <summary>
        /// The getter returns the Id of the first set From link, in the same priority as Doc, or
        /// Guid.Empty when none is set. The setter probes the Guid as a key in all four types and
        /// keeps only one match, preferring journal detail, then past invoice, receipt and ARCN. A
        /// Guid matching none of them, such as Guid.Empty, leaves every link null.
        /// </summary>
        [NonPersistent]
        public Guid AccountItemId
        {
            get
            {
                if (FromJournalDetail != null) return FromJournalDetail.Id;
                if (FromPastInvoice != null) return FromPastInvoice.Id;
                if (FromReceipt != null) return FromReceipt.Id;
                if (FromARCN != null) return FromARCN.Id;
                return Guid.Empty;
            }
            set
            {
                JournalDetail journalDetail = Session.GetObjectByKey<JournalDetail>(value);
                PelriNo.BO.AR.PastInvoices pastInvoice = Session.GetObjectByKey<PelriNo.BO.AR.PastInvoices>(value);
                Receipt receipt = Session.GetObjectByKey<Receipt>(value);
                PelriNo.BO.AR.ARCN arcn = Session.GetObjectByKey<PelriNo.BO.AR.ARCN>(value);
                // Links set earlier are cleared first, then only the matched link is assigned.
                FromJournalDetail = null;
                FromPastInvoice = null;
                FromReceipt = null;
                FromARCN = null;
                if (journalDetail != null) FromJournalDetail = journalDetail;
                else if (pastInvoice != null) FromPastInvoice = pastInvoice;
                else if (receipt != null) FromReceipt = receipt;
                else if (arcn != null) FromARCN = arcn;
                else
                {
                    FromJournalDetail = null;
                    FromPastInvoice = null;
                    FromReceipt = null;
                    FromARCN = null;
                }
            }
        }

        /// <summary>
        /// Alias of AccountItemId for the SST side, hidden from the UI; reads and writes go through
        /// the same resolution.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public Guid SSTAccountItemId
        {
            get { return AccountItemId; }
            set { AccountItemId = value; }
        }

        /// <summary>
        /// Maps an SST payment-recover item to a receipt or credit-note link. Only FromReceipt and
        /// FromARCN are cleared, so an existing FromJournalDetail or FromPastInvoice keeps
        /// precedence in Doc and AccountItemId. ARType is compared case-sensitively; any other
        /// type, or a null item, leaves both links null.
        /// </summary>
        public void SetRecoverItem(PelriNo.GST.BO.SSTBadDebtPaymentRecover item)
        {
            FromReceipt = null;
            FromARCN = null;
            if (item != null)
            {
                if (item.ARType == "OR" || item.ARType == "ARReceipts" || item.ARType == "ARKnockOff")
                    FromReceipt = Session.GetObjectByKey<Receipt>(item.ARTranId);
                if (item.ARType == "ARCN" || item.ARType == "CN")
                    FromARCN = Session.GetObjectByKey<PelriNo.BO.AR.ARCN>(item.ARTranId);
            }
        }

        /// <summary>
        /// Same mapping from a raw type string and id. A null or empty type returns right after
        /// clearing the two links, and an id not found by GetObjectByKey sets the matching link to
        /// null.
        /// </summary>
        public void SetRecoverItem(string arType, Guid arTranId)
        {
            FromReceipt = null;
            FromARCN = null;
            if (string.IsNullOrEmpty(arType)) return;
            if (arType == "OR" || arType == "ARReceipts" || arType == "ARKnockOff")
                FromReceipt = Session.GetObjectByKey<Receipt>(arTranId);
            if (arType == "ARCN" || arType == "CN")
                FromARCN = Session.GetObjectByKey<PelriNo.BO.AR.ARCN>(arTranId);
        }

        PelriNo.BO.GST.TaxCodes ITaxableAccountDetailItem.TaxCode
        {
            get { return BadDebtRecover != null ? BadDebtRecover.TaxCode : null; }
        }

        /// <summary>
        /// Always true, matching ISSTBadDebtRecover.IsTaxInclusive below.
        /// </summary>
        bool ITaxableAccountDetailItem.IsTaxInclusive
        {
            get { return true; }
        }

        /// <summary>
        /// Zero when either the header or its tax code is missing.
        /// </summary>
        decimal ITaxableAccountDetailItem.TaxRate
        {
            get
            {
                if (BadDebtRecover != null && BadDebtRecover.TaxCode != null) return BadDebtRecover.TaxCode.TaxRate;
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Falls back to TaxClass.NonApplicable when no JournalDetail is linked.
        /// </summary>
        TaxClass ITaxableAccountDetailItem.TaxClass
        {
            get { return JournalDetail != null ? JournalDetail.TaxClass : TaxClass.NonApplicable; }
        }

        string ITaxableAccountDetailItem.TaxClassValue
        {
            get { return JournalDetail != null ? JournalDetail.TaxClassValue : null; }
        }

        string ITaxableAccountDetailItem.TaxClassValueRef
        {
            get { return JournalDetail != null ? JournalDetail.TaxClassValueRef : null; }
        }

        decimal ITaxableAccountDetailItem.SubAmount
        {
            get { return RecoverAmount; }
        }

        decimal ITaxableAccountDetailItem.SubAmountLocal
        {
            get { return RecoverAmountLocal; }
        }

        decimal ITaxableAccountDetailItem.TaxAmount
        {
            get { return RecoverTaxAmount; }
        }

        decimal ITaxableAccountDetailItem.TaxAmountLocal
        {
            get { return RecoverTaxAmountLocal; }
        }

        /// <summary>
        /// Because amounts are tax-inclusive, the exclusive figure is derived by subtraction: a
        /// RecoverAmount of 106 with a RecoverTaxAmount of 6 gives 100. The local-currency variant
        /// below does the same with the local fields.
        /// </summary>
        decimal ITaxableAccountDetailItem.TaxExclusiveAmount
        {
            get { return RecoverAmount - RecoverTaxAmount; }
        }

        decimal ITaxableAccountDetailItem.TaxExclusiveAmountLocal
        {
            get { return RecoverAmountLocal - RecoverTaxAmountLocal; }
        }

        /// <summary>
        /// Net amount is the gross recovered amount, not the tax-exclusive one.
        /// </summary>
        decimal ITaxableAccountDetailItem.NetAmount
        {
            get { return RecoverAmount; }
        }

        decimal ITaxableAccountDetailItem.NetAmountLocal
        {
            get { return RecoverAmountLocal; }
        }

        /// <summary>
        /// Header GL account; the same account is also exposed as ISSTBadDebtRecover.Company.
        /// </summary>
        GLAccount IAccountDetailItem.GLAccount
        {
            get { return BadDebtRecover != null ? BadDebtRecover.GLAccount : null; }
        }

        Guid IAccountDetailItem.Id
        {
            get { return Id; }
        }

        string IAccountDetailItem.Description
        {
            get { return _JournalDetail != null ? _JournalDetail.Description : null; }
        }

        string IAccountDetailItem.ReferenceNo
        {
            get { return _JournalDetail != null ? _JournalDetail.ReferenceNo : null; }
        }

        PelriNo.BO.Others.Project IAccountDetailItem.Project
        {
            get { return _JournalDetail != null ? _JournalDetail.Project : null; }
        }

        Department IAccountDetailItem.Department
        {
            get { return _JournalDetail != null ? _JournalDetail.Department : null; }
        }

        CostCentre IAccountDetailItem.CostCentre
        {
            get { return _JournalDetail != null ? _JournalDetail.CostCentre : null; }
        }

        decimal IAccountDetailItem.Amount
        {
            get { return RecoverAmount; }
        }

        decimal IAccountDetailItem.AmountLocal
        {
            get { return RecoverAmountLocal; }
        }

        /// <summary>
        /// Zero when no JournalDetail is linked.
        /// </summary>
        int IAccountDetailItem.Pos
        {
            get { return _JournalDetail != null ? _JournalDetail.Pos : 0; }
        }

        /// <summary>
        /// Unlike the public Doc property, which follows the From links, this returns the journal
        /// of the JournalDetail link.
        /// </summary>
        IDocBase IAccountDetailItem.Doc
        {
            get { return _JournalDetail != null ? _JournalDetail.Journal : null; }
        }

        Guid ISSTBadDebtRecover.Id
        {
            get { return Id; }
        }

        GLAccount ISSTBadDebtRecover.Company
        {
            get { return BadDebtRecover != null ? BadDebtRecover.GLAccount : null; }
        }

        decimal ISSTBadDebtRecover.PayForAmountLocal
        {
            get { return RecoverAmountLocal; }
        }

        bool ISSTBadDebtRecover.IsTaxInclusive
        {
            get { return true; }
        }

        IDocBase ISSTBadDebtRecover.Doc
        {
            get { return _JournalDetail != null ? _JournalDetail.Journal : null; }
        }

        /// <summary>
        /// Non-persistent, so the value lives only in memory and is not stored with the row.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public decimal LocalOneCentsDiff { get; set; }
    }

    /// <summary>
    /// Not mapped to a table by XPO. Subclasses supply ReloadDataCore and work with the protected
    /// _OutstandingItems and _ToDate fields.
    /// </summary>
    [NonPersistent]
    public abstract class BadDebtRecoverGLOutstandingItemsInquiry : PersistentBase, PelriNo.BO.AR.IAccountItemsInquiry
    { 
        protected List<AccountOutstandingItem> _OutstandingItems; 
        protected DateTime _ToDate; 
        private System.Guid _CompanyId; 
        private System.Guid _CurrentDocumentId; 
        protected abstract void ReloadDataCore(); 
        public BadDebtRecoverGLOutstandingItemsInquiry(Session session) : base(session) { } 
        /// <summary>
        /// Replaces the as-of date given to the constructor without touching the company or
        /// document id.
        /// </summary>
        public void SetDate(DateTime asOfDate) { 
            _ToDate = asOfDate; 
        } 
        public BadDebtRecoverGLOutstandingItemsInquiry(Session session, DateTime date, System.Guid companyId, System.Guid currentDocumentId) : base(session) { 
            _CompanyId = companyId; 
            _CurrentDocumentId = currentDocumentId; 
            _ToDate = date;
        } 
        public System.Guid CompanyId { 
            get { return _CompanyId; } 
            set { _CompanyId = value; } 
        } 
        public System.Guid DocumentId { 
            get { 
                return _CurrentDocumentId; 
            } set { 
                _CurrentDocumentId = value; 
            } 
        } 
        /// <summary>
        /// Returns the live list, not a copy, so callers see and change the same items that
        /// GetWriteOffItems later filters. It stays null until a subclass assigns the field.
        /// </summary>
        public List<AccountOutstandingItem> OutstandingItems { 
            get { 
                return _OutstandingItems; 
            } 
        } 
        public void ReloadData() { 
            ReloadDataCore(); 
        } 
        /// <summary>
        /// Takes inclusivity from the first bad-debt source link present, in the order APDN, ARDN,
        /// bill, invoice, journal. Links to past documents are not checked, so those lines fall
        /// back to the journal detail's own flag. The argument must not be null.
        /// </summary>
        protected bool IsBadDebtItemTaxInclusive(JournalDetail jd) { 
            if (jd.BDAPDNDetail != null) 
                return jd.BDAPDNDetail.IsTaxInclusive; 
            else if (jd.BDARDNDetail != null) 
                return jd.BDARDNDetail.IsTaxInclusive; 
            else if (jd.BDBillDetail != null) 
                return jd.BDBillDetail.IsTaxInclusive; 
            else if (jd.BDInvoiceDetail != null) 
                return jd.BDInvoiceDetail.IsTaxInclusive; 
            else if (jd.BDJournalDetail != null) 
                return jd.BDJournalDetail.IsTaxInclusive; 
            else return jd.IsTaxInclusive; 
        } 
        /// <summary>
        /// Returns only checked items with a positive TakenAmt, so a checked item with zero taken
        /// is dropped. Both keys are optional: null or DBNull gives a null account or tax code,
        /// which still overwrites any earlier TakenGLAccount or TakenTaxCode. The returned items
        /// are the same objects held in OutstandingItems, now modified. Where throws if
        /// _OutstandingItems has not been set.
        /// </summary>
        public IList<AccountOutstandingItem> GetWriteOffItems(object glaccountKey, object taxCodeKey) { 
            List<AccountOutstandingItem> marketList = _OutstandingItems.Where(o => o.Checked && o.TakenAmt > decimal.Zero).ToList(); 
            GLAccount gla = null; 
            if (glaccountKey != null && glaccountKey != DBNull.Value) 
                gla = Session.GetObjectByKey<GLAccount>(glaccountKey); 
            PelriNo.BO.GST.TaxCodes tc = null; 
            if (taxCodeKey != null && taxCodeKey != DBNull.Value) 
                tc = Session.GetObjectByKey<PelriNo.BO.GST.TaxCodes>(taxCodeKey); 
            foreach (AccountOutstandingItem i in marketList) { 
                i.TakenGLAccount = gla; 
                i.TakenTaxCode = tc; 
            } 
            return marketList; 
        } 
        public bool IsInputTaxItems { get { return false; } } 
    }
}
