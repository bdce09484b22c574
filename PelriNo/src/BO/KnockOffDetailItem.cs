/*
 * Represents one document that a payment can settle, as an editable row in a knock-off grid, and
 * turns a typed amount into a stored allocation. The row is built with the document to be paid
 * (PayFor), then SetPaymentInfo must supply the owner, its payment and any existing matched record
 * before the owner- or payment-based members are used. Reads and writes of Payment, remarks and
 * side amounts go through the matched record, which is found or created only once a positive
 * amount is entered. Setting Payment clamps the amount and works out local-currency amounts from
 * both documents' rates. It then pushes the unmatched balance and withholding tax totals back onto
 * the owner's payment.
 */
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys.Attributes;
using DevExpress.Data.ExpressionEditor;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.SqlTypes;
using PelriNo.Sys;
using PelriNo.BO.Sales;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.BO {
    /// <summary>
    /// Not stored itself; the validation rule rejects a row whose Outstanding falls below zero,
    /// which happens when previous payments, this payment and the withheld taxes together exceed
    /// the document amount.
    /// </summary>
    [NonPersistent]
    [DomainComponent]
    [DevExpress.ExpressApp.DefaultListViewOptions(true, DevExpress.ExpressApp.NewItemRowPosition.None)]
    [RuleCriteria("Outstanding >= 0")]
    [ModelDefault("IsFooterVisible", "true")]
    [ModelDefault("HideToolBar", "true")]
    public class KnockoffDetailItem : PersistentBase, ISupportZoomIn {
        /// <summary>
        /// The allocation record between the payment and this document; null until a positive
        /// Payment is entered, found in the owner's source or passed to SetPaymentInfo.
        /// </summary>
        IMatchedData _Matched;
        IPaymentOwner _Owner;
        /// <summary>
        /// Taken from the owner's payment in SetPaymentInfo, so it stays null on a row that has
        /// only been constructed.
        /// </summary>
        IKnockoffObject _Pay;
        IKnockoffObject _PayFor;
        /// <summary>
        /// Lazy caches for the sales invoice lookups; null means not fetched yet, so when no
        /// invoice matches they stay null and the query runs again on each read.
        /// </summary>
        string References1;
        string References2;
        string SI_Ref1;
        string SI_Ref2;
        private string _ARRemark;
        /// <summary>
        /// Amounts already paid against this document by earlier knock-offs, taken from the
        /// summary; both are zero when no summary is given.
        /// </summary>
        decimal fTotalPaid;
        decimal fTotalPaidLocal;
        Common.PayForWTax _PayForWTax;
        decimal _PayForWTaxAmount;
        Common.PayForWVat _PayForWVat;
        decimal _PayForWVatAmount;
        Common.PayForAccount _PayForAccount;
        Common.PayForProject _PayForProject;
        /// <summary>
        /// Set only while AutoMatch runs, so the Payment setter applies the normal unmatched-amount
        /// limit even to a zero-amount advance payment.
        /// </summary>
        bool _IsAutoMatching = false;
        public KnockoffDetailItem(Session session, IKnockoffObject payFor)
            : base(session) {
            _PayFor = payFor;
        }

        /// <summary>
        /// Must run before the row is shown or edited; when withholding tax is enabled and the tax
        /// helpers are missing or matched data exists, they are rebuilt against the new payment and
        /// matched record.
        /// </summary>
        public void SetPaymentInfo(IPaymentOwner owner, IMatchedData matchedData, KnockoffSummary paid) {
            _Owner = owner;
            _Pay = owner.Payment;
            _Matched = matchedData;
            if (paid != null) {
                fTotalPaid = paid.TotalPaid;
                fTotalPaidLocal = paid.TotalPaidLocal;
            }
            else {
                fTotalPaid = 0;
                fTotalPaidLocal = 0;
            }
            if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.WithholdingTax, ModuleType.ModuleEnabled)) {
                if ((_PayForWTax == null || _PayForWVat == null) || _Matched != null) {
                    _PayForWTax = new Common.PayForWTax(_Owner.Payment, _PayFor, matchedData);
                    // The backing field is assigned before the property, so the setter compares
                    // against the fresh helper total rather than a stale amount.
                    PayForWTaxAmount = _PayForWTaxAmount = _PayForWTax.TotalPayment;
                    _PayForWVat = new Common.PayForWVat(_Owner.Payment, _PayFor, matchedData);
                    PayForWVatAmount = _PayForWVatAmount = _PayForWVat.TotalPayment;
                }
            }
        }

        [Browsable(false)]
        public IPaymentOwner Owner {
            get { return _Owner; }
        }

        [VisibleInListView(false)]
        [Browsable(false)]
        public IMatchedData MatchedData {
            get {
                // Drops the reference when the matched object has been marked deleted in this
                // session, so a removed allocation is not edited again; members that read _Matched
                // directly skip this check.
                if (_Matched != null && !((IXPInvalidateableObject)_Matched).IsInvalidated && this.Session.IsObjectMarkedDeleted(_Matched)) _Matched = null;
                return _Matched;
            }
            set {
                _Matched = value;
            }
        }
        [NonPersistent]
        [VisibleInListView(false)]
        public string Reference1 {
            get {
                // Only receipts look up the sales invoice's Ref1/Ref2; for any other payment type
                // this returns whatever the cache holds, which is null.
                if (Owner.Payment is ARReceipt) {
                    if (References1 == null)
                        GetSalesInvDetails(this.PayForCode);
                }
                return References1;
            }
        }

        [NonPersistent]
        [VisibleInListView(false)]
        public string Reference2 {
            get {
                if (Owner.Payment is ARReceipt) {
                    if (References2 == null)
                        GetSalesInvDetails(this.PayForCode);
                }
                return References2;
            }
        }

        [NonPersistent]
        [VisibleInListView(false)]
        [XafDisplayName("SI Ref 1")]
        public string SIRef1 {
            get {
                // Unlike Reference1, this lookup runs for any payment type, matching the sales
                // invoice by the document code.
                if (SI_Ref1 == null)
                    GetSalesInvRef(this.PayForCode);

                return SI_Ref1;
            }
        }

        [NonPersistent]
        [VisibleInListView(false)]
        [XafDisplayName("SI Ref 2")]
        public string SIRef2 {
            get {

                if (SI_Ref2 == null)
                    GetSalesInvRef(this.PayForCode);
                return SI_Ref2;
            }
        }

        [VisibleInListView(false)]
        public IKnockoffObject Pay {
            get { return _Pay; }
        }

        [VisibleInListView(false)]
        public IKnockoffObject PayFor {
            get { return _PayFor; }
        }

        [XafDisplayName("Type")]
        public string PayForType {
            get { return _PayFor.Doc.JournalType; }
        }

        [XafDisplayName("Doc #")]
        public string PayForCode {
            get { return _PayFor.Doc.DocCode; }
        }

        public string Description {
            get { return _PayFor.Doc.Description; }
        }

        [XafDisplayName("Date")]
        public DateTime? PayForDate {
            get { return _PayFor.Doc.DocDate; }
        }

        public string ReferenceNo {
            get {
                // A non-empty reference on the line itself takes precedence over the document's
                // reference.
                if (_PayFor is IReferenceSimple && !string.IsNullOrEmpty((_PayFor as IReferenceSimple).ReferenceNo))
                    return (_PayFor as IReferenceSimple).ReferenceNo;
                else
                    return _PayFor.Doc.ReferenceNo;
            }
        }

        public Project Project {
            get {
                // Journal vouchers carry the project on the journal line, so the line is used
                // instead of the document header.
                if (PayForType == "JV") {
                    return (_PayFor as JournalDetail).Project;
                }
                else
                    return _PayFor.Doc.Project;

            }
        }

        public string Ref1 {
            get {
                // Prefers a non-empty line-level Ref1, then the document's Ref1 even if empty, and
                // gives null when neither implements the reference interface.
                if (_PayFor is IReferenceComplex && !string.IsNullOrEmpty((_PayFor as IReferenceComplex).Ref1))
                    return (_PayFor as IReferenceComplex).Ref1;
                else if (_PayFor.Doc is IReferenceComplex)
                    return (_PayFor.Doc as IReferenceComplex).Ref1;
                else
                    return null;
            }
        }

        public string Ref2 {
            get {
                if (_PayFor is IReferenceComplex && !string.IsNullOrEmpty((_PayFor as IReferenceComplex).Ref2))
                    return (_PayFor as IReferenceComplex).Ref2;
                else if (_PayFor.Doc is IReferenceComplex)
                    return (_PayFor.Doc as IReferenceComplex).Ref2;
                else
                    return null;
            }
        }

        public string Remark {
            get {
                // Without matched data there is nowhere to keep a remark, so reads give null and
                // writes are discarded.
                if (_Matched == null) return null;
                return _Matched.PayForRemark;
            }
            set {
                if (_Matched != null)
                    _Matched.PayForRemark = value;
            }
        }
        [Browsable(false)]
        public string ARRemark {
            get { return _ARRemark; }
            // Kept on the row as well as the matched record, so a remark typed before any amount
            // is copied into the matched record once it is created in the Payment setter.
            set {
                _ARRemark = value;
                if (_Matched != null)
                    _Matched.PaymentRemark = value;
            }
        }

        [XafDisplayName("Amount")]
        public decimal TotalPayForAmount {
            get { return _PayFor.Amount; }
        }

        [VisibleInListView(false)]
        public decimal TotalPaid {
            get { return fTotalPaid; }
        }

        [VisibleInListView(false)]
        public decimal TotalPaidLocal {
            get { return fTotalPaidLocal; }
        }

        [Appearance("RedOutstanding", FontColor = "Red", Criteria = "Outstanding > 0")]
        public decimal Outstanding {
            get {
                // For example an amount of 1000 with 300 paid before, a payment of 500 and
                // withholding tax of 20 leaves 180, shown in red.
                return (TotalPayForAmount - TotalPaid) - Payment - PayForWTaxAmount - PayForWVatAmount;
            }
        }

        [Appearance("BoldKnockoffPayment", FontStyle = FontStyle.Bold, Criteria = "Not IsNull(MatchedData)")]
        [ImmediatePostData]
        public decimal Payment {
            get {
                if (_Matched != null) return _Matched.Payment;
                return 0;
            }
            set {
                // Existing allocation is zeroed first so the owner's unmatched amount below
                // includes what this row held before, letting a new value replace rather than add
                // to it.
                if (_Matched != null) {
                    _Matched.Payment = _Matched.PaymentLocal = _Matched.PayForAmountLocal = 0;
                }
                if (MatchedData != null) {
                    MatchedData.Payment = MatchedData.PaymentLocal = _Matched.PayForAmountLocal = 0;
                }
                decimal newValue = value;
                decimal unmatchedAmount;
                // A zero-amount advance payment has no limit of its own, so the cap comes only
                // from the document balance; auto-matching bypasses this.
                if (!_IsAutoMatching && _Owner.Payment is IAdvancePayment && _Owner.Payment.Amount == 0)
                    unmatchedAmount = decimal.MaxValue;
                else
                    unmatchedAmount = _Owner.GetUnmatchedAmount();
                // Refreshes the document from the data store so TotalPayForAmount reflects its
                // stored amount before the balance is computed.
                this.Session.Reload(PayFor);
                var payForAmountBalance = (TotalPayForAmount - TotalPaid);
                var maxPayable = Math.Min(unmatchedAmount, payForAmountBalance);
                // The entered value is capped by both limits: with 400 unmatched, an amount of
                // 1000 and 300 paid, entering 500 stores 400; zero or negative input leaves the
                // row with zeroed amounts.
                newValue = Math.Min(maxPayable, value);
                if (newValue > 0) {
                    if (_Matched == null) {
                        if (_Owner.MatchedDataSource != null && this.PayFor != null)
                            _Matched = _Owner.MatchedDataSource.OfType<IMatchedData>().FirstOrDefault(o => o.PayForId == this.PayFor.KnockoffRefId);
                        if (_Matched == null)
                            _Matched = _Owner.CreateMatchedData();
                    }
                    _Matched.Payment = newValue;
                    _Matched.PaymentRemark = this.ARRemark;
                    SyncMatchInfo();
                    // The document was reloaded above, so the local-amount calculation is told not
                    // to reload it again.
                    UpdatePaymentLocal(false);
                }
                // The unmatched amount is the payment amount less the Payment of every row, this
                // one included.
                this.Owner.Payment.UnmatchAmount = GetUnmatchedAmount();
                if (this.Owner.Payment is ARReceipt) {
                    var arr = this.Owner.Payment as ARReceipt;
                    // The payment's withholding tax total is recomputed from every row that
                    // currently has a positive Payment.
                    arr.TotalWtaxAmount = Owner.KnockoffItems.Where(a => a.Match).Sum(b => b.PayForWTaxAmount);
                }
                else if (this.Owner.Payment is APPayment) {
                    var apr = this.Owner.Payment as APPayment;
                    apr.TotalWtaxAmount = Owner.KnockoffItems.Where(a => a.Match).Sum(b => b.PayForWTaxAmount);
                }

                RaisePropertyChangedEvent("Payment");
                // PayForAccount is announced as changed because its getter rebuilds the helper
                // from the updated matched record.
                RaisePropertyChangedEvent("PayForAccount");
            }

        }

        /// <summary>
        /// Converts this row's foreign Payment to local amounts on both sides, capping each at what
        /// is left locally and absorbing rounding so the totals close exactly.
        /// </summary>
        void UpdatePaymentLocal(bool reloadPayForObject = true) {
            decimal Payment = _Matched.Payment;
            if (reloadPayForObject)
                this.Session.Reload(PayFor);
            decimal otherPayLocal = 0;
            decimal otherPay = 0;
            // Other rows with a positive allocation against a different document; their local
            // amounts reduce what is left of the payment's local amount.
            var others = _Owner.KnockoffItems.Where(o => o.MatchedData != null && o.MatchedData.Payment > 0 && o.MatchedData.PaymentLocal > 0 && o.PayFor.KnockoffRefId != this.PayFor.KnockoffRefId).ToArray();
            foreach (var d in others) {
                if (d.MatchedData == null) continue;
                otherPayLocal += d.MatchedData.PaymentLocal;
                otherPay += d.MatchedData.Payment;
            }
            var tp = this.fTotalPaidLocal;
            // The payment's remaining local amount and the document's local balance after earlier
            // knock-offs cap the two converted amounts below.
            var payBalance = this.Pay.AmountLocal - otherPayLocal;
            var payForBalanceLocal = this.PayFor.AmountLocal - tp;
            // The same foreign amount is converted twice, at the payment's rate for the paying
            // side and at the document's rate for the paid side.
            var lp = AdjustmentHelper.RoundUp((Payment) * this.Pay.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
            var ppLocal = AdjustmentHelper.RoundUp((Payment) * this.PayFor.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
            _Matched.PaymentLocal = Math.Min(payBalance, lp);
            _Matched.PayForAmountLocal = Math.Min(payForBalanceLocal, ppLocal);


            otherPay = otherPay + _Matched.Payment;
            var checkPayLocal = (otherPayLocal + _Matched.PaymentLocal);
            // When the rows together use the whole foreign payment, any rounding gap is put on
            // this row; for example locals summing to 150.01 against a local amount of 150.00
            // lower this row's PaymentLocal by 0.01.
            if (otherPay == Pay.Amount && checkPayLocal != Pay.AmountLocal) {
                var pd = (Pay.AmountLocal - checkPayLocal);
                _Matched.PaymentLocal = _Matched.PaymentLocal + pd;
            }

            // Withheld taxes are converted at the payment's rate when checking whether the
            // document's local amount is fully covered.
            decimal checkPayForLocal = tp + _Matched.PayForAmountLocal + (PayForWTaxAmount * Pay.Doc.CurrencyRate) + (PayForWVatAmount * Pay.Doc.CurrencyRate);
            // Only when the document is fully settled in foreign terms is its local amount forced
            // to close, with the difference added to this row's PayForAmountLocal.
            if (checkPayForLocal != PayFor.AmountLocal && Outstanding == 0) {
                var diff = PayFor.AmountLocal - checkPayForLocal;
                _Matched.PayForAmountLocal = _Matched.PayForAmountLocal + diff;
            }
        }

        [ImmediatePostData]
        public bool Match {
            get {
                // A row counts as matched only while its Payment is positive; ticking it requests
                // the full balance and unticking it clears everything.
                return Payment > 0;
            }
            set {
                if (value)
                    MatchAll();
                else
                    ClearMatch();
            }
        }

        [Appearance("DisableForexPostingDate", Enabled = false, Criteria = "HasForexGainLoss = False")]
        public DateTime? ForexPostingDate {
            get {
                if (!HasForexGainLoss) return null;
                // No date is shown when both documents use the same rate; the minimum date on the
                // matched record stands for no date set.
                if (_Matched != null && _Matched.ForexPostingDate > DateTime.MinValue) return _Matched.ForexPostingDate;
                return null;
            }
            set {
                if (_Matched != null) {
                    // Null or minimum values are ignored, so a date already stored cannot be
                    // cleared through this setter.
                    if (value.HasValue && value.Value > DateTime.MinValue)
                        _Matched.ForexPostingDate = value.Value;
                }
            }
        }

        /// <summary>
        /// Copies identifiers and types of both documents into the matched record so it can be
        /// saved without this row; account-split details are refreshed as well.
        /// </summary>
        public void SyncMatchInfo() {
            if (_Matched != null) {
                _Matched.PaymentType = _Pay.Doc.JournalType;
                _Matched.GLAccount = _Pay.KnockoffAccount;
                _Matched.PaymentId = _Pay.KnockoffRefId;
                _Matched.PaymentCode = _Pay.Doc.DocCode;
                _Matched.PayForType = _PayFor.Doc.JournalType;
                _Matched.PayForId = _PayFor.KnockoffRefId;
                _Matched.PayForCode = _PayFor.Doc.DocCode;
            }
            if (_PayForAccount != null) {
                foreach (var t in _PayForAccount.PayForAccountDetail)
                    t.SyncInfo();
            }
        }

        /// <summary>
        /// Sums Payment over all of the owner's rows, including this one, so the result is what
        /// remains of the payment.
        /// </summary>
        public decimal GetUnmatchedAmount() {
            var paymentAmount = _Pay.Amount;
            var settledAmount = _Owner.KnockoffItems.Sum(o => o.Payment);
            return paymentAmount - settledAmount;
        }

        [Browsable(false)]
        public bool HasForexGainLoss {
            get {
                if (_PayFor == null || _Pay == null || _Pay.Doc == null) return false;
                // A gain or loss arises only when the two documents carry different currency
                // rates.
                return (_PayFor.Doc.CurrencyRate != _Pay.Doc.CurrencyRate);
            }
        }

        public void ClearMatch() {
            _PayForWTaxAmount = 0;
            // Going through the properties may rebuild the tax helpers when matched data exists
            // before their items are cleared.
            PayForWTax.ClearItems();

            _PayForWVatAmount = 0;
            PayForWVat.ClearItems();

            // The inner assignment runs first, so Payment is zeroed through its full setter,
            // updating owner totals, before the project amount is zeroed.
            PayForProjectTotalAmount = Payment = 0;
        }

        public void MatchAll() {
            // Asks for the whole remaining balance; the Payment setter still caps it at the
            // payment's unmatched amount.
            Payment = TotalPayForAmount - TotalPaid;
        }

        /// <summary>
        /// Returns whether any amount could be allocated, letting callers tell when the payment has
        /// run out.
        /// </summary>
        internal bool AutoMatch() {
            _IsAutoMatching = true;
            MatchAll();
            _IsAutoMatching = false;
            return Payment > 0;
        }

        #region ISupportZoomIn Members

        [Browsable(false)]
        string ISupportZoomIn.ZoomInObjectKey {
            // Opens the document being paid, identified by its Id.
            get { return this.PayFor.Doc.Id.ToString(); }
        }

        #endregion
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [ImmediatePostData]
        [SysaVelModule2Member(ModuleValue2.jocRoyalty)]
        public Common.PayForAccount PayForAccount {
            get {
                // Rebuilt on every read while matched data exists so it follows the current
                // allocation; otherwise it is created once and kept.
                if (_PayForAccount == null || _Matched != null) {
                    _PayForAccount = new Common.PayForAccount(_Owner.Payment, _PayFor, _Matched);
                }
                _PayForAccount.RefreshData();
                return _PayForAccount;
            }
        }
        [NonPersistent]
        [Appearance("DisablePayForAccount", Enabled = false, Criteria = "Match = false")]
        [EditorAlias("PayForAccountPropertyEditor")]
        [SysaVelModule2Member(ModuleValue2.jocRoyalty)]
        [ImmediatePostData]
        public decimal PayForAccountAmount {
            get {
                // Unmatched rows always show zero; while the object is loading the helper total is
                // not read and zero is returned.
                if (!Match)
                    return 0;
                else if (_PayForAccount != null) {
                    if (!this.IsLoading)
                        return _PayForAccount.TotalPayment;
                    else
                        return 0;
                }
                else if (_Matched != null)
                    return _Matched.PayForAccountAmount;
                else
                    return 0;
            }
            set {
                if (_Matched != null)
                    _Matched.PayForAccountAmount = value;
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.Project)]
        public Common.PayForProject PayForProject {
            get {
                // Same caching as PayForAccount: rebuilt on every read while matched data exists,
                // otherwise created once.
                if (_PayForProject == null || _Matched != null) {
                    _PayForProject = new Common.PayForProject(_Owner.Payment, _PayFor, _Matched);
                }
                _PayForProject.RefreshData();
                return _PayForProject;
            }
        }
        [EditorAlias("PayForProjectPropertyEditor")]
        [Appearance("DisablePayForProject", Enabled = false, Criteria = "Match = false")]
        [SysaVelModule1Member(ModuleValue.Project)]
        [ImmediatePostData]
        public decimal PayForProjectTotalAmount {
            get {
                // Falls back to the amount stored on the matched record when no project helper has
                // been built yet.
                if (!Match)
                    return 0;
                else if (_PayForProject != null) {
                    if (!this.IsLoading)
                        return _PayForProject.TotalPayment;
                    else
                        return 0;
                }
                else if (_Matched != null)
                    return _Matched.PayForProjectTotalAmount;
                else
                    return 0;
            }
            set {
                if (_Matched != null)
                    _Matched.PayForProjectTotalAmount = value;
            }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [ImmediatePostData]
        [SysaVelModule2Member(ModuleValue2.WithholdingTax)]
        [Country("PH")]
        public Common.PayForWTax PayForWTax {
            get {
                // Rebuilt on each read while matched data exists, so callers holding an older
                // instance may see a different object afterwards.
                if ((_PayForWTax == null || _Matched != null)) {
                    _PayForWTax = new Common.PayForWTax(_Owner.Payment, _PayFor, _Matched);
                }
                return _PayForWTax;
            }
        }
        [NonPersistent]
        [EditorAlias("PayForWTaxPropertyEditor")]
        [Appearance("DisablePayForWTax", Enabled = false, Criteria = "Match = false")]
        [SysaVelModule2Member(ModuleValue2.WithholdingTax)]
        [Country("PH")]
        [ImmediatePostData]
        public decimal PayForWTaxAmount {
            get {
                // Zero when no helper exists or the object is still loading.
                if (_PayForWTax != null) {
                    if (!this.IsLoading) return _PayForWTax.TotalPayment;
                }
                return 0;
            }
            set {
                // The value is pushed to the helper first; the rest runs only when the helper
                // total differs from the last amount seen.
                _PayForWTax.TotalPayment = value;
                if (_PayForWTaxAmount != _PayForWTax.TotalPayment) {
                    _PayForWTaxAmount = value;
                    // When a balance remains, Payment is lowered by the tax, e.g. 500 with 20
                    // withheld becomes 480; otherwise Payment is reassigned to itself so its
                    // setter recomputes local amounts and owner totals.
                    if (this.Outstanding != 0)
                        Payment = Payment - _PayForWTaxAmount;
                    else
                        Payment = Payment;
                }
            }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [ImmediatePostData]
        [SysaVelModule2Member(ModuleValue2.WithholdingTax)]
        [Country("PH")]
        public Common.PayForWVat PayForWVat {
            get {
                if ((_PayForWVat == null || _Matched != null)) {
                    _PayForWVat = new Common.PayForWVat(_Owner.Payment, _PayFor, _Matched);
                }
                return _PayForWVat;
            }
        }
        [NonPersistent]
        [EditorAlias("PayForWVatPropertyEditor")]
        [Appearance("DisablePayForWVat", Enabled = false, Criteria = "Match = false")]
        [SysaVelModule2Member(ModuleValue2.WithholdingTax)]
        [Country("PH")]
        [ImmediatePostData]
        public decimal PayForWVatAmount {

            get {
                if (_PayForWVat != null) {
                    if (!this.IsLoading)
                        return _PayForWVat.TotalPayment;
                }
                return 0;
            }
            set {
                _PayForWVat.TotalPayment = value;
                if (_PayForWVatAmount != _PayForWVat.TotalPayment) {
                    _PayForWVatAmount = value;
                    // Unlike the withholding tax setter, nothing is recomputed when the row is
                    // already fully settled.
                    if (this.Outstanding != 0)
                        Payment = Payment - _PayForWVatAmount;
                }
            }
        }

        private void GetSalesInvDetails(string code) {
            // Takes the first sales invoice whose code equals the given document code; when none
            // is found the caches are left untouched.
            var referenceInfo = this.Session.Query<SalesInvoices>().Where(o => o.SalesInvoiceCode == code)
                                                                    .Select(o => new { Reference1 = o.Ref1, Reference2 = o.Ref2 })
                                                                    .FirstOrDefault();
            if (referenceInfo != null) {
                this.References1 = referenceInfo.Reference1;
                this.References2 = referenceInfo.Reference2;
            }
        }

        private void GetSalesInvRef(string code) {
            // Same lookup as GetSalesInvDetails but for the invoice's own SI reference fields.
            var referenceInfo = this.Session.Query<SalesInvoices>().Where(o => o.SalesInvoiceCode == code)
                                                                    .Select(o => new { o.SIRef1, o.SIRef2 })
                                                                    .FirstOrDefault();
            if (referenceInfo != null) {
                this.SI_Ref1 = referenceInfo.SIRef1;
                this.SI_Ref2 = referenceInfo.SIRef2;
            }
        }
    }
}
