/*
 * Records one match between a receivables payment-side document and the document it settles,
 * identified by PaymentId and PayForId, and exposes read-only details of both sides that are
 * looked up on demand. Payment-side details come from receipts, AR credit notes or journal lines,
 * and pay-for details from invoices, AR debit notes or journal lines, each source tried in a fixed
 * order until one is found. Lookup results are cached in private nullable fields, so a null field
 * means "not loaded yet" and triggers a query. Saving and deleting pass the record to
 * GLPostingHelper for forex gain/loss posting. Audit entries for creation and deletion are
 * rewritten to show PayForCode together with the payment amount.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.Helpers;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using PelriNo.Interfaces;
using PelriNo.BO.SharedPart;
using PelriNo.Sys.Interfaces;
using DevExpress.Persistent.AuditTrail;
using DevExpress.ExpressApp;
using PelriNo.Sys;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.BO.GST;
using PelriNo.BO.Sales;
using PelriNo.ValidationRules;
using PelriNo.Sys.Security;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// Stored in table ARMatched; the class derives from XPBaseObject, so its key is the Id
    /// property declared below rather than an inherited OID.
    /// </summary>
    [XafDisplayName("AR Matched Data")]
    [ImageName("Info")]
    [SalesPermissions]
	[Persistent("ARMatched")]
    [ManagerPermissions("Navigate;Read")]
    [Attributes.ImportCompoundKey("PaymentId,PayForId")]
    public class ARMatchedData : XPBaseObject, IMatchedData, IAuditObjectDisplayText, IAuditDataItemCreated
    {
        /// <summary>
        /// Set once LoadPaymentHistory has run, whether or not it found rows, so TotalPaid and
        /// TotalPaidLocal query the database at most once per loaded instance.
        /// </summary>
        bool paymentHistoryLoaded = false;
        Guid fId;
        string fPaymentType;
        string fPaymentCode;
        string fPaymentRemark;
        string fPayForType;
        string fPayForCode;
        string fPayForRemark;
        /// <summary>
        /// Payment is the matched amount. PaymentLocal and PayForAmountLocal are the two
        /// local-currency values whose difference ForexGainLoss reports when the two documents'
        /// currency rates differ.
        /// </summary>
        decimal fPayment;
        decimal fPaymentLocal;
        decimal fPayForAmountLocal;
        DateTime fForexPostingDate;
        Guid fPaymentId;
        Guid fPayForId;
        bool fIsCancelled;
        bool fIsPostDatedCheque;

        public ARMatchedData(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            // Gives each new record its key as soon as it is constructed, so Id is usable before
            // the first save.
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }
        protected override void OnDeleting()
        {
            // Before the delete goes ahead, the forex gain/loss posting for this match is cleared
            // through GLPostingHelper in the same session.
            GLPostingHelper.ClearForexGainLossPosting(Session, this);
            base.OnDeleting();
        }
        protected override void OnSaving()
        {
            // A zero payment clears the forex posting instead of creating one; any other value,
            // positive or negative, is posted. Both happen before the base save runs, so the
            // posting is written in the same unit of work as this record.
            if (this.Payment == decimal.Zero)
            {
                GLPostingHelper.ClearForexGainLossPosting(Session, this);
            }
            else
            {
                GLPostingHelper.PostMatchedDataForexGainLoss(Session, this);
            }
            base.OnSaving();
        }

        [Key(true), VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }
        /// <summary>
        /// Stored in column ARType with a named index, so criteria and LINQ queries use PaymentType
        /// while the database column is ARType.
        /// </summary>
        [Size(20), Persistent("ARType"), Indexed(Name = "iARType_ARMatched")]
        public string PaymentType
        {
            get { return fPaymentType; }
            set { SetPropertyValue(nameof(PaymentType), ref fPaymentType, value); }
        }
        /// <summary>
        /// Stored in column ARCode. ToString and the audit display text both return this value, and
        /// GetPaymentObject falls back to matching on it when no document has PaymentId as its Id.
        /// </summary>
        [Size(30), Persistent("ARCode")]
        public string PaymentCode
        {
            get { return fPaymentCode; }
            set { SetPropertyValue(nameof(PaymentCode), ref fPaymentCode, value); }
        }
        /// <summary>
        /// Stored in column ARRemark.
        /// </summary>
        [Size(250), Persistent("ARRemark")]
        public string PaymentRemark
        {
            get { return fPaymentRemark; }
            set { SetPropertyValue(nameof(PaymentRemark), ref fPaymentRemark, value); }
        }
        /// <summary>
        /// Indexed for lookups by document type; the index has an explicit name.
        /// </summary>
        [Size(20), Indexed(Name = "iPayForType_ARMatched")]
        public string PayForType
        {
            get { return fPayForType; }
            set { SetPropertyValue(nameof(PayForType), ref fPayForType, value); }
        }
        /// <summary>
        /// Used as a fallback key: LoadPayForDetails and GetPayForObject match documents on this
        /// code when PayForId finds nothing. It also appears in audit text and in the
        /// posting-period validation message.
        /// </summary>
        [Size(30)]
        public string PayForCode
        {
            get { return fPayForCode; }
            set { SetPropertyValue(nameof(PayForCode), ref fPayForCode, value); }
        }
        [Size(250)]
        public string PayForRemark
        {
            get { return fPayForRemark; }
            set { SetPropertyValue(nameof(PayForRemark), ref fPayForRemark, value); }
        }
        /// <summary>
        /// Stored as column Amount. Whether it is zero decides what OnSaving does, and deletion and
        /// creation audit entries report this value.
        /// </summary>
        [Persistent("Amount")]
        public decimal Payment
        {
            get { return fPayment; }
            set { SetPropertyValue(nameof(Payment), ref fPayment, value); }
        }
        /// <summary>
        /// Stored as column ARAmountLocal. Summed into TotalPaidLocal by LoadPaymentHistory and
        /// used in ForexGainLoss.
        /// </summary>
        [Persistent("ARAmountLocal"), VisibleInListView(false)]
        public decimal PaymentLocal
        {
            get { return fPaymentLocal; }
            set { SetPropertyValue(nameof(PaymentLocal), ref fPaymentLocal, value); }
        }

        [VisibleInListView(false)]
        public decimal PayForAmountLocal
        {
            get { return fPayForAmountLocal; }
            set { SetPropertyValue(nameof(PayForAmountLocal), ref fPayForAmountLocal, value); }
        }
        /// <summary>
        /// Checked by RulePostingPeriod in the Save context; the message names PayForCode so the
        /// user can tell which match has the date outside the posting period.
        /// </summary>
        [VisibleInListView(false), RulePostingPeriod(TargetContextIDs = "Save", CustomMessageTemplate = "{PayForCode}'s Forex Posting Date  is not in valid posting period.")]
        public DateTime ForexPostingDate
        {
            get { return fForexPostingDate; }
            set { SetPropertyValue(nameof(ForexPostingDate), ref fForexPostingDate, value); }
        }
        /// <summary>
        /// Delayed property: the reference is stored in column GLAccountId and fetched only when
        /// first read, not when the row itself loads.
        /// </summary>
        [VisibleInListView(false), Persistent("GLAccountId"), Delayed]
        public GLAccount GLAccount
        {
            get { return GetDelayedPropertyValue<GLAccount>(nameof(GLAccount)); }
            set { SetDelayedPropertyValue<GLAccount>(nameof(GLAccount), value); }
        }

        /// <summary>
        /// Stored as ARTranId. GetPaymentObject resolves it against receipts, AR credit notes,
        /// journal lines and sales credit notes, in that order.
        /// </summary>
        [Persistent("ARTranId"), VisibleInListView(false), Indexed]
        public Guid PaymentId
        {
            get { return fPaymentId; }
            set { SetPropertyValue(nameof(PaymentId), ref fPaymentId, value); }
        }
        /// <summary>
        /// Resolved by GetPayForObject and LoadPayForDetails against invoices, AR debit notes and
        /// journal lines. LoadPaymentHistory groups all matches on this value.
        /// </summary>
        [VisibleInListView(false), Indexed]
        public Guid PayForId
        {
            get { return fPayForId; }
            set { SetPropertyValue(nameof(PayForId), ref fPayForId, value); }
        }
        /// <summary>
        /// Read when auditing a deletion: when the country code is "PH", the deletion audit entry
        /// of a cancelled row is cancelled.
        /// </summary>
        [VisibleInListView(false)]
        public bool IsCancelled
        {
            get { return fIsCancelled; }
            set { SetPropertyValue(nameof(IsCancelled), ref fIsCancelled, value); }
        }
        [VisibleInListView(false)]
        public bool IsPostDatedCheque
        {
            get { return fIsPostDatedCheque; }
            set { SetPropertyValue(nameof(IsPostDatedCheque), ref fIsPostDatedCheque, value); }
        }
        /// <summary>
        /// These two use the caller-member-name overloads, so each value is persisted under its
        /// property's own name without an explicit backing field.
        /// </summary>
        [VisibleInListView(false)]
        public decimal PayForProjectTotalAmount { get => GetPropertyValue<decimal>(); set => SetPropertyValue(value); }
        [VisibleInListView(false)]
        public decimal PayForAccountAmount { get => GetPropertyValue<decimal>(); set => SetPropertyValue(value); }
        Invoices _Invoice;
        /// <summary>
        /// Caches the invoice found by PayForId. While no invoice matches, the field stays null and
        /// every read queries again. Only invoices are searched here, unlike GetPayForObject.
        /// </summary>
        [Browsable(false), NonPersistent]
        public Invoices Invoice => _Invoice ??= Session.FindObject<Invoices>(new BinaryOperator("Id", PayForId));

        string _PayForProjectCode;
        [NonPersistent, VisibleInListView(false)]
        public string PayForProjectCode
        {
            get
            {
                // Filled only by LoadPayForDetails and only when the pay-for document has a
                // project. For documents without one the field stays null, so each read reruns the
                // whole pay-for lookup. New, unsaved objects skip loading and return null.
                if (_PayForProjectCode == null && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForProjectCode;
            }
        }
        string _PayForProjectDescription;
        [NonPersistent, VisibleInListView(false)]
        public string PayForProjectDescription
        {
            get
            {
                if (_PayForProjectDescription == null && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForProjectDescription;
            }
        }
        DateTime? _PaymentDate;
        [NonPersistent, VisibleInListView(false)]
        public DateTime? PaymentDate
        {
            get
            {
                // GetPaymentDetails fills date, description and reference together, so one call
                // normally serves all three getters. If no receipt, AR credit note or journal line
                // matches, all three stay empty and every read queries again.
                if (!_PaymentDate.HasValue && !Session.IsNewObject(this)) GetPaymentDetails(this.PaymentId);
                return _PaymentDate;
            }
        }
        string _PaymentDescription;

        [NonPersistent, VisibleInListView(false)]
        public string PaymentDescription
        {
            get
            {
                if (_PaymentDescription == null && !Session.IsNewObject(this)) GetPaymentDetails(this.PaymentId);
                return _PaymentDescription;
            }
        }
        string _PaymentReference;
        [NonPersistent, VisibleInListView(false)]
        public string PaymentReference
        {
            get
            {
                if (_PaymentReference == null && !Session.IsNewObject(this)) GetPaymentDetails(this.PaymentId);
                return _PaymentReference;
            }
        }
        decimal? _PaymentCurrencyRate;
        [NonPersistent, VisibleInListView(false)]
        public decimal PaymentCurrencyRate
        {
            get
            {
                // Unlike the other lazy getters, this one also loads for new objects. It reads the
                // rate through GetPaymentObject, which also searches sales credit notes and falls
                // back to PaymentCode. When nothing is found it returns 0 and tries again on the
                // next read.
                if (!_PaymentCurrencyRate.HasValue)
                {
                    var payObj = GetPaymentObject();
                    if (payObj != null) _PaymentCurrencyRate = payObj.Doc.CurrencyRate;
                }
                return _PaymentCurrencyRate ?? 0;
            }
        }
        DateTime? _PayForDocDate;
        [NonPersistent, VisibleInListView(false)]
        public DateTime PayForDocDate
        {
            get
            {
                // Returns DateTime.MinValue when no pay-for document has been found, which
                // includes every new object.
                if (!_PayForDocDate.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForDocDate ?? DateTime.MinValue;
            }
        }
        string _PayForDocDescription;
        [NonPersistent, VisibleInListView(false)]
        public string PayForDocDescription
        {
            get
            {
                if (_PayForDocDescription == null && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForDocDescription;
            }
        }
        decimal? _PayForDocNetTotalAmount;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocNetTotalAmount
        {
            get
            {
                // The pay-for amount getters share one pattern: the first read on a saved object
                // runs LoadPayForDetails, which fills every pay-for field at once, and a field
                // that stays null reads as zero.
                if (!_PayForDocNetTotalAmount.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForDocNetTotalAmount ?? decimal.Zero;
            }
        }
        decimal? _PayForDocNetTotalAmountLocal;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocNetTotalAmountLocal
        {
            get
            {
                if (!_PayForDocNetTotalAmountLocal.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForDocNetTotalAmountLocal ?? decimal.Zero;
            }
        }
        decimal? _PayForDocDueAmount;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocDueAmount
        {
            get
            {
                // DueAmount is copied from the source document as it is now, so it reflects the
                // document's current outstanding balance rather than the balance at the time of
                // this match.
                if (!_PayForDocDueAmount.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForDocDueAmount ?? decimal.Zero;
            }
        }
        decimal? _PayForDocDueAmountLocal;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocDueAmountLocal
        {
            get
            {
                if (!_PayForDocDueAmountLocal.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForDocDueAmountLocal ?? decimal.Zero;
            }
        }
        decimal? _PayForDocTaxTotalAmount;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocTaxTotalAmount
        {
            get
            {
                if (!_PayForDocTaxTotalAmount.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForDocTaxTotalAmount ?? decimal.Zero;
            }
        }
        decimal? _PayForDocTaxTotalAmountLocal;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocTaxTotalAmountLocal
        {
            get
            {
                if (!_PayForDocTaxTotalAmountLocal.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForDocTaxTotalAmountLocal ?? decimal.Zero;
            }
        }
        decimal? _PayForWtaxAmount;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForWtaxAmount
        {
            get
            {
                // Withholding tax amounts are set from invoices, debit notes and journal lines
                // alike.
                if (!_PayForWtaxAmount.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForWtaxAmount ?? decimal.Zero;
            }
        }
        decimal? _PayForWtaxAmountLocal;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForWtaxAmountLocal
        {
            get
            {
                if (!_PayForWtaxAmountLocal.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForWtaxAmountLocal ?? decimal.Zero;
            }
        }
        decimal? _PayForWVatAmount;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForWVatAmount
        {
            get
            {
                // The WVat fields are set only when the pay-for document is an invoice; for debit
                // notes and journal lines they stay null, read as zero, and rerun the lookup on
                // every read.
                if (!_PayForWVatAmount.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForWVatAmount ?? decimal.Zero;
            }
        }
        decimal? _PayForWVatAmountLocal;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForWVatAmountLocal
        {
            get
            {
                if (!_PayForWVatAmountLocal.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForWVatAmountLocal ?? decimal.Zero;
            }
        }
        string _PayForReference;
        [NonPersistent, VisibleInListView(false)]
        public string PayForReference
        {
            get
            {
                if (_PayForReference == null && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForReference;
            }
        }
        decimal? _PayForDocCurrencyRate;
        [NonPersistent, VisibleInListView(false)]
        public decimal PayForDocCurrencyRate
        {
            get
            {
                // Also loads for new objects, because ForexGainLoss needs the rate. Returns 0 when
                // no invoice, debit note or journal line matches.
                if (!_PayForDocCurrencyRate.HasValue) LoadPayForDetails();
                return _PayForDocCurrencyRate ?? 0;
            }
        }

        /// <summary>
        /// Zero when both documents use the same rate. Otherwise it is the local-value difference:
        /// payment rate 4.2 and invoice rate 4.0 with PaymentLocal 420 and PayForAmountLocal 400
        /// give 20. Two unfound rates both read as 0 and also give zero.
        /// </summary>
        public decimal ForexGainLoss
        {
            get
            {
                if (PaymentCurrencyRate == PayForDocCurrencyRate) return decimal.Zero;
                else return PaymentLocal - PayForAmountLocal;
            }
        }
        /// <summary>
        /// Sum of Payment over the other matches against the same pay-for document. It stays zero
        /// for new objects and when there are no other matches.
        /// </summary>
        decimal _TotalPaid = decimal.Zero;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal TotalPaid
        {
            get
            {
                if (!paymentHistoryLoaded && !Session.IsNewObject(this)) LoadPaymentHistory();
                return _TotalPaid;
            }
        }
        decimal _TotalPaidLocal = decimal.Zero;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal TotalPaidLocal
        {
            get
            {
                if (!paymentHistoryLoaded && !Session.IsNewObject(this)) LoadPaymentHistory();
                return _TotalPaidLocal;
            }
        }
        /// <summary>
        /// Tax-type breakdown of the pay-for document. LoadPayForDetails decides whether each
        /// bucket comes from a past-document header or from line amounts.
        /// </summary>
        decimal? _PayForStandardRatedAmount;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal PayForStandardRatedAmount
        {
            get
            {
                if (!_PayForStandardRatedAmount.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForStandardRatedAmount ?? 0;
            }
        }
        decimal? _PayForExemptedAmount;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal PayForExemptedAmount
        {
            get
            {
                if (!_PayForExemptedAmount.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForExemptedAmount ?? decimal.Zero;
            }
        }
        decimal? _PayForZeroRatedAmount;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal PayForZeroRatedAmount
        {
            get
            {
                if (!_PayForZeroRatedAmount.HasValue && !Session.IsNewObject(this)) LoadPayForDetails();
                return _PayForZeroRatedAmount ?? decimal.Zero;
            }
        }

        private void LoadPaymentHistory()
        {
            // Filters to matches against the same PayForId and drops every row sharing this
            // PaymentId, including this row itself. The grouping key is fixed by the filter, so at
            // most one group comes back. Example: for one invoice, payment A 100, payment B 50 and
            // this row from payment C 30 give TotalPaid 150.
            var query = Session.Query<ARMatchedData>()
                .Where(o => o.PayForId == PayForId && o.PaymentId != PaymentId)
                .GroupBy(o => o.PayForId)
                .Select(g => new { TotalPaid = g.Sum(m => m.Payment), TotalPaidLocal = g.Sum(m => m.PaymentLocal) })
                .FirstOrDefault();
            // No group is returned when this is the only match for the document; the totals then
            // keep their zero defaults.
            if (query != null)
            {
                _TotalPaid = query.TotalPaid;
                _TotalPaidLocal = query.TotalPaidLocal;
            }
            paymentHistoryLoaded = true;
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        private void GetPaymentDetails(Guid id)
        {
            // Tries receipts first, then AR credit notes, then journal lines, each by Id only.
            // Only the three needed columns are projected, so no full object is loaded.
            var receipt = Session.Query<Receipt>().Where(o => o.Id == id).Select(o => new { o.DocDate, o.Description, Reference = o.ReferenceNo }).FirstOrDefault();
            if (receipt != null)
            {
                _PaymentDate = receipt.DocDate;
                _PaymentDescription = receipt.Description;
                _PaymentReference = receipt.Reference;
            }
            else
            {//ARCN
                var arCN = Session.Query<ARCN>().Where(o => o.Id == id).Select(o => new { o.DocDate, o.Description, Reference = o.ReferenceNo }).FirstOrDefault();
                if (arCN != null)
                {
                    _PaymentDate = arCN.DocDate;
                    _PaymentDescription = arCN.Description;
                    _PaymentReference = arCN.Reference;
                }
                else
                {
                    // A journal line has no date of its own, so the date is taken from its parent
                    // journal.
                    var journalDetail = Session.Query<JournalDetail>().Where(o => o.Id == id)
                       .Select(o => new { o.Journal.DocDate, o.Description, Reference = o.ReferenceNo }).FirstOrDefault();

                    if (journalDetail != null)
                    {
                        _PaymentDate = journalDetail.DocDate;
                        _PaymentDescription = journalDetail.Description;
                        _PaymentReference = journalDetail.Reference;
                    }
                }
            }
        }
        private void LoadPayForDetails()
        {
            // Both queries match on Id or on DocCode, so a row whose PayForId is unset can still
            // find its document by code. PastInvoices is read first because a tax code on its
            // header overrides the per-line tax breakdown below.
            var pastDoc = Session.Query<PastInvoices>().Where(o => o.Id == PayForId || o.DocCode == PayForCode).FirstOrDefault();
            var doc = Session.Query<Invoices>().Where(o => o.Id == PayForId || o.DocCode == PayForCode)
                .Select(o => new
                {
                    o.DocDate,
                    o.Description,
                    NetTotalAmount = o.NetTotalAmount,
                    NetTotalAmountLocal = o.NetTotalAmountLocal,
                    DueAmount = o.DueAmount,
                    DueAmountLocal = o.DueAmountLocal,
                    TaxTotalAmount = o.TaxTotalAmount,
                    TaxTotalAmountLocal = o.TaxTotalAmountLocal,
                    Reference = o.ReferenceNo,
                    o.Project,
                    CurrencyRate = o.CurrencyRate,
                    WTaxTotalAmount = o.WTaxTotalAmount,
                    WTaxTotalAmountLocal = o.WTaxTotalAmountLocal,
                    WVatTotalAmount = o.WVatTotalAmount,
                    WVatTotalAmountLocal = o.WVatTotalAmountLocal,
                    o.Details
                }).FirstOrDefault();

            // The three buckets start at zero and are set only from a past document's header. A
            // bucket still at zero falls back to summing detail lines of that tax type, so a
            // header amount of exactly zero behaves as if there were none.
            decimal standardRatedAmount = 0, exemptedAmount = 0, zeroRatedAmount = 0;
            if (doc != null)
            {
                // pastDoc is used only when an invoice also matched. Its header tax type decides
                // which single bucket it fills: a Standard-rated header with
                // TaxExclusiveTotalAmount 1000 sets the standard-rated bucket to 1000 and leaves
                // exempt and zero-rated to the line sums.
                if (pastDoc != null && pastDoc.TaxCode != null)
                {
                    if (pastDoc.TaxCode.TaxType.TaxType == "Standard-rated") standardRatedAmount = pastDoc.TaxExclusiveTotalAmount;
                    else if (pastDoc.TaxCode.TaxType.TaxType == "Exempt") exemptedAmount = pastDoc.Amount;
                    else if (pastDoc.TaxCode.TaxType.TaxType == "Zero-rated") zeroRatedAmount = pastDoc.Amount;
                }
                _PayForDocDate = doc.DocDate;
                _PayForDocDescription = doc.Description;
                _PayForDocNetTotalAmount = doc.NetTotalAmount;
                _PayForDocNetTotalAmountLocal = doc.NetTotalAmountLocal;
                _PayForDocDueAmount = doc.DueAmount;
                _PayForDocDueAmountLocal = doc.DueAmountLocal;

                _PayForDocTaxTotalAmount = doc.TaxTotalAmount;
                _PayForDocTaxTotalAmountLocal = doc.TaxTotalAmountLocal;
                _PayForReference = doc.Reference;
                _PayForDocCurrencyRate = doc.CurrencyRate;
                _PayForWtaxAmount = doc.WTaxTotalAmount;
                _PayForWtaxAmountLocal = doc.WTaxTotalAmountLocal;
                _PayForWVatAmount = doc.WVatTotalAmount;
                _PayForWVatAmountLocal = doc.WVatTotalAmountLocal;
                // Line fallback: lines with Standard-rated amounts of 300 and 200 and one Exempt
                // line of 50 give 500, 50 and 0. Lines without a tax code are counted in no
                // bucket.
                _PayForStandardRatedAmount = standardRatedAmount != decimal.Zero ? standardRatedAmount : doc.Details.Where(a => a.TaxCode != null && a.TaxCode.TaxType.TaxType == "Standard-rated").Sum(b => b.TaxExclusiveAmount);
                _PayForExemptedAmount = exemptedAmount != decimal.Zero ? exemptedAmount : doc.Details.Where(a => a.TaxCode != null && a.TaxCode.TaxType.TaxType == "Exempt").Sum(b => b.TaxExclusiveAmount);
                _PayForZeroRatedAmount = zeroRatedAmount != decimal.Zero ? zeroRatedAmount : doc.Details.Where(a => a.TaxCode != null && a.TaxCode.TaxType.TaxType == "Zero-rated").Sum(b => b.TaxExclusiveAmount);
                // Project fields are set only when the document has a project; otherwise they stay
                // null and the project getters keep reloading.
                if (doc.Project != null)
                {
                    _PayForProjectCode = doc.Project.ProjectCode;
                    _PayForProjectDescription = doc.Project.Description;
                }
            }
            else
            {
                standardRatedAmount = exemptedAmount = zeroRatedAmount = default;
                // Reached only when no invoice matched. Debit notes follow the same
                // header-override and line-fallback rules as invoices, but no WVat amounts are
                // read.
                var pastDN = Session.Query<PastARDN>().Where(o => o.Id == PayForId || o.DocCode == PayForCode).FirstOrDefault();
                var debitNote = Session.Query<ARDN>().Where(o => o.Id == PayForId || o.DocCode == PayForCode)
                .Select(o => new
                {
                    o.DocDate,
                    o.Description,
                    NetTotalAmount = o.NetTotalAmount,
                    NetTotalAmountLocal = o.NetTotalAmountLocal,
                    DueAmount = o.DueAmount,
                    DueAmountLocal = o.DueAmountLocal,
                    TaxTotalAmount = o.TaxTotalAmount,
                    TaxTotalAmountLocal = o.TaxTotalAmountLocal,
                    Reference = o.ReferenceNo,
                    o.Project,
                    CurrencyRate = o.CurrencyRate,
                    WTaxTotalAmount = o.WTaxTotalAmount,
                    WTaxTotalAmountLocal = o.WTaxTotalAmountLocal,
                    o.Details
                }).FirstOrDefault();
                if (debitNote != null)
                {
                    if (pastDN != null && pastDN.TaxCode != null)
                    {
                        if (pastDN.TaxCode.TaxType.TaxType == "Standard-rated") standardRatedAmount = pastDN.TaxExclusiveTotalAmount;
                        else if (pastDN.TaxCode.TaxType.TaxType == "Exempt") exemptedAmount = pastDN.Amount;
                        else if (pastDN.TaxCode.TaxType.TaxType == "Zero-rated") zeroRatedAmount = pastDN.Amount;
                    }
                    _PayForDocDate = debitNote.DocDate;
                    _PayForDocDescription = debitNote.Description;
                    _PayForDocNetTotalAmount = debitNote.NetTotalAmount;
                    _PayForDocNetTotalAmountLocal = debitNote.NetTotalAmountLocal;
                    _PayForDocDueAmount = debitNote.DueAmount;
                    _PayForDocDueAmountLocal = debitNote.DueAmountLocal;
                    _PayForDocTaxTotalAmount = debitNote.TaxTotalAmount;
                    _PayForDocTaxTotalAmountLocal = debitNote.TaxTotalAmountLocal;
                    _PayForReference = debitNote.Reference;
                    _PayForDocCurrencyRate = debitNote.CurrencyRate;
                    _PayForWtaxAmount = debitNote.WTaxTotalAmount;
                    _PayForWtaxAmountLocal = debitNote.WTaxTotalAmountLocal;
                    _PayForStandardRatedAmount = standardRatedAmount != decimal.Zero ? standardRatedAmount : debitNote.Details.Where(a => a.TaxCode != null && a.TaxCode.TaxType.TaxType == "Standard-rated").Sum(b => b.TaxExclusiveAmount);
                    _PayForExemptedAmount = exemptedAmount != decimal.Zero ? exemptedAmount : debitNote.Details.Where(a => a.TaxCode != null && a.TaxCode.TaxType.TaxType == "Exempt").Sum(b => b.TaxExclusiveAmount);
                    _PayForZeroRatedAmount = zeroRatedAmount != decimal.Zero ? zeroRatedAmount : debitNote.Details.Where(a => a.TaxCode != null && a.TaxCode.TaxType.TaxType == "Zero-rated").Sum(b => b.TaxExclusiveAmount);

                    if (debitNote.Project != null)
                    {
                        _PayForProjectCode = debitNote.Project.ProjectCode;
                        _PayForProjectDescription = debitNote.Project.Description;
                    }
                }
                else
                {
                    // Last fallback, matching journal lines by Id only, with no DocCode
                    // alternative. The date and currency rate come from the parent journal, and
                    // debit-side columns stand in for document totals.
                    var journal = Session.Query<JournalDetail>().Where(o => o.Id == PayForId)
                    .Select(o => new
                    {
                        o.Journal.DocDate,
                        o.Description,
                        NetTotalAmount = o.NetDebitForeign,
                        NetTotalAmountLocal = o.NetDebitLocal,
                        DueAmount = o.DebitForeign,
                        DueAmountLocal = o.DebitLocal,
                        TaxTotalAmount = o.TaxDebit,
                        TaxTotalAmountLocal = o.TaxDebitLocal,
                        Reference = o.ReferenceNo,
                        o.Project,
                        CurrencyRate = o.Journal.CurrencyRate,
                        WTaxTotalAmount = o.WTaxAmount,
                        WTaxTotalAmountLocal = o.WTaxAmountLocal,
                        o.TaxCode
                    }).FirstOrDefault();
                    // When the journal line is not found either, every pay-for field stays null.
                    // The getters then read as zero or empty and run this whole lookup again on
                    // the next read.
                    if (journal != null)
                    {
                        _PayForDocDate = journal.DocDate;
                        _PayForDocDescription = journal.Description;
                        _PayForDocNetTotalAmount = journal.NetTotalAmount;
                        _PayForDocNetTotalAmountLocal = journal.NetTotalAmountLocal;
                        _PayForDocDueAmount = journal.DueAmount;
                        _PayForDocDueAmountLocal = journal.DueAmountLocal;
                        _PayForDocTaxTotalAmount = journal.TaxTotalAmount;
                        _PayForDocTaxTotalAmountLocal = journal.TaxTotalAmountLocal;
                        _PayForReference = journal.Reference;
                        _PayForDocCurrencyRate = journal.CurrencyRate;
                        _PayForWtaxAmount = journal.WTaxTotalAmount;
                        _PayForWtaxAmountLocal = journal.WTaxTotalAmountLocal;
                        // A journal line has a single tax code, so its whole NetDebitForeign goes
                        // into one bucket. An Exempt line with net debit 250 gives exempt 250 and
                        // zero in the other two buckets.
                        _PayForStandardRatedAmount = journal.TaxCode != null && journal.TaxCode.TaxType.TaxType == "Standard-rated" ? journal.NetTotalAmount : decimal.Zero;
                        _PayForExemptedAmount = journal.TaxCode != null && journal.TaxCode.TaxType.TaxType == "Exempt" ? journal.NetTotalAmount : decimal.Zero;
                        _PayForZeroRatedAmount = journal.TaxCode != null && journal.TaxCode.TaxType.TaxType == "Zero-rated" ? journal.NetTotalAmount : decimal.Zero;
                        if (journal.Project != null)
                        {
                            _PayForProjectCode = journal.Project.ProjectCode;
                            _PayForProjectDescription = journal.Project.Description;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resolves the payment document by Id first, then by PaymentCode, across receipts, AR
        /// credit notes, journal lines and sales credit notes. QueryInTransaction also sees objects
        /// created or changed in this session but not yet committed. Returns null when nothing
        /// matches.
        /// </summary>
        public IPayment GetPaymentObject()
        {
            var receipt = Session.QueryInTransaction<Receipt>().Where(o => o.Id == PaymentId).FirstOrDefault() as IPayment;
            if (receipt == null) receipt = Session.QueryInTransaction<ARCN>().Where(o => o.Id == PaymentId).FirstOrDefault();
            if (receipt == null) receipt = Session.GetObjectByKey<JournalDetail>(PaymentId);
            if (receipt == null) receipt = Session.QueryInTransaction<SalesCN>().Where(o => o.Id == PaymentId).FirstOrDefault();
            if (receipt == null) receipt = Session.QueryInTransaction<Receipt>().Where(o => o.DocCode == PaymentCode).FirstOrDefault() as IPayment;
            if (receipt == null) receipt = Session.QueryInTransaction<ARCN>().Where(o => o.DocCode == PaymentCode).FirstOrDefault();
            // Journal lines have no code of their own; they match the parent journal's DocCode, a
            // hyphen and the line's Pos, so DocCode JV001 with Pos 3 is found by the code JV001-3.
            if (receipt == null) receipt = Session.QueryInTransaction<JournalDetail>().Where(o => o.Journal.DocCode + "-" + o.Pos == PaymentCode).FirstOrDefault();
            // Sales credit notes are matched on CNCode rather than DocCode.
            if (receipt == null) receipt = Session.QueryInTransaction<SalesCN>().Where(o => o.CNCode == PaymentCode).FirstOrDefault();
            return receipt;
        }
        /// <summary>
        /// Same Id-then-code search as GetPaymentObject, over invoices, AR debit notes and journal
        /// lines only. Lookups by key go through GetObjectByKey, so an object already loaded in the
        /// session can be returned without a query.
        /// </summary>
        public IPayFor GetPayForObject()
        {
            IPayFor payFor = Session.GetObjectByKey<Invoices>(PayForId);
            if (payFor == null) payFor = Session.GetObjectByKey<ARDN>(PayForId);
            if (payFor == null) payFor = Session.GetObjectByKey<JournalDetail>(PayForId);
            if (payFor == null) payFor = Session.QueryInTransaction<Invoices>().Where(o => o.DocCode == PayForCode).FirstOrDefault();
            if (payFor == null) payFor = Session.QueryInTransaction<ARDN>().Where(o => o.DocCode == PayForCode).FirstOrDefault();
            if (payFor == null) payFor = Session.QueryInTransaction<JournalDetail>().Where(o => o.Journal.DocCode + "-" + o.Pos == PayForCode).FirstOrDefault();
            return payFor;
        }
        /// <summary>
        /// Not marked Aggregated, unlike the three collections below. XPO deletes the items of
        /// Aggregated collections along with this record.
        /// </summary>
        [Association("ARMatchedData-Details")]
        public XPCollection<ARMatchedDetailData> ARMatchedDetailData
        {
            get
            {
                return GetCollection<ARMatchedDetailData>(nameof(ARMatchedDetailData));
            }
        }
        [Association("ARMatchedData-ARMatchedDataByProject"), Aggregated]
        public XPCollection<ARMatchedDataByProject> ARMatchedDataByProject
        {
            get
            {
                return GetCollection<ARMatchedDataByProject>(nameof(ARMatchedDataByProject));
            }
        }
        [Association("ARMatchedData-ARMatchedDataByWTax"), Aggregated]
        public XPCollection<ARMatchedDataByWTax> ARMatchedDataByWTax
        {
            get
            {
                return GetCollection<ARMatchedDataByWTax>(nameof(ARMatchedDataByWTax));
            }
        }
        [Association("ARMatchedData-ARMatchedDataByWVat"), Aggregated]
        public XPCollection<ARMatchedDataByWVat> ARMatchedDataByWVat
        {
            get
            {
                return GetCollection<ARMatchedDataByWVat>(nameof(ARMatchedDataByWVat));
            }
        }
        /// <summary>
        /// Raises change notifications for both hooked collections, whichever one fired, and stays
        /// silent while the object is loading so that loading does not mark it as changed.
        /// </summary>
        void result_CollectionChanged(object sender, XPCollectionChangedEventArgs e)
        {
            if (!IsLoading) { RaisePropertyChangedEvent(nameof(ARMatchedDetailData)); RaisePropertyChangedEvent(nameof(ARMatchedDataByProject)); }
        }


        /// <summary>
        /// Hooks CollectionChanged only for ARMatchedDetailData and ARMatchedDataByProject; changes
        /// to the WTax and WVat collections raise no property notification from here.
        /// </summary>
        protected override XPCollection CreateCollection(DevExpress.Xpo.Metadata.XPMemberInfo property)
        {
            var result = base.CreateCollection(property);
            if (property.Name == nameof(ARMatchedDetailData))
            {
                result.CollectionChanged += new XPCollectionChangedEventHandler(result_CollectionChanged);
            }
            else if (property.Name == nameof(ARMatchedDataByProject))
            {
                result.CollectionChanged += new XPCollectionChangedEventHandler(result_CollectionChanged);
            }
            return result;
        }
        public override string ToString()
        {
            // Returns PaymentCode, which may be null for a match created without a code.
            return PaymentCode;
        }
        void IAuditDataItemCreated.OnAuditDataItemCreated(AuditDataItemCreatedEventArgs e)
        {
            // Deletion entries are re-pointed at the Payment member and their old value becomes
            // "PayForCode; amount", so the trail shows which document lost how much. Creation
            // entries get the same format as their new value.
            if (e.Item.OperationType == AuditOperationType.ObjectDeleted)
            {
                if (GlobalData.CountryCode == "PH")
                {
                    var item = e.Item.AuditObject as ARMatchedData;
                    // The setting cancels the entry but the code below still runs and fills in the
                    // item.
                    if (item.IsCancelled) e.Cancel = true;
                }
                e.Item.MemberInfo = ClassInfo.GetMember(nameof(Payment));
                // The old Payment value is taken from the recorded old values; if none was
                // recorded, the text after the semicolon is empty. The :C format follows the
                // current culture, so under en-US a value of 150 prints as $150.00.
                var paymentOldValue = (object)e.OldValues?.FirstOrDefault(o => o.MemberInfo?.Name == nameof(Payment))?.PropertyValue;
                e.Item.OldValue = $"{PayForCode}; {paymentOldValue:C}";
            }
            else if (e.Item.OperationType == AuditOperationType.ObjectCreated)
            {
                e.Item.MemberInfo = ClassInfo.GetMember(nameof(Payment));
                e.Item.NewValue = $"{PayForCode}; {Payment:C}";
            }
        }

        /// <summary>
        /// The audit trail shows the same text as ToString: the payment code.
        /// </summary>
        string IAuditObjectDisplayText.GetDisplayText() => PaymentCode;
    }
}
