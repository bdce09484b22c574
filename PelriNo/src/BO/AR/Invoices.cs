/*
 * Persists and manages one accounts-receivable invoice: its header fields, its aggregated detail
 * lines and the matched (knock-off) rows that link receipts to it. AfterConstruction and OnChanged
 * cascade defaults: a debtor change sets term, address and sales person, a DocDate change copies
 * into PostingDate, and PostingDate or Term changes recompute DueDate. OnSaving checks the debtor,
 * clears stale knock-offs and assigns a code. OnSaved and ReadKnockoffObjectValues take the
 * snapshot that `_knockoffHelper` later compares against. Several non-persistent boolean
 * properties exist only to drive save and delete validation rules from that knock-off state and
 * the "AllowModifyAfterKnockOff" system setting.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.SharedPart;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Localization;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using SYSAVEL.ERP.Sys.Plugin.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using PelriNo.Exceptions;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp;
using PelriNo.Attributes;
using PelriNo.BO.Base;
using DevExpress.Persistent.Validation;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.AR {
    /// <summary>
    /// A debit-side AR document. The class-level appearance rule disables every item whenever
    /// FromDocType is filled, so invoices created from another document are read-only in the UI.
    /// </summary>
    [SysaVelStarterPackModule]
    [SysaVelFreeModule]
    [SysaVelModule(ModuleValue.Finance)]
    [NavigationItem("AR")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Invoices")]
    [ImageName("BO_Bill")]
    [FriendlyKeyProperty(nameof(DocCode))]
    [Appearance("PostedFromSales", TargetItems = "*", Context = "Any", Criteria = "Not IsNullOrEmpty(FromDocType)", Enabled = false)]
    [DefaultClassOptions]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [JournalType("INV")]
    [OnlineVideo(typeof(Invoices))]
    public class Invoices : ARDoc, IPayFor, IKnockoffObject, IUserDefineField, IDueDate, IDebtorCreditControl, ICreditControl, ITaxableDoc, IKnockoffObjectValidator, IDeferredVAT, IIsObjectToAudit, ISupportOnlinePayment, ISupportGroupFooter, IAfterKnockoffControl, IServiceTaxAccountDoc, IUniqueKey, ISupportWVat, IRecurring {
        /// <summary>
        /// Per-instance cache for lazily computed non-persistent values such as MatchedDeposit and
        /// MatchedDepositLocal. It is shared with the amended-invoice helper and cleared in
        /// OnLoaded, so a reload forces recomputation.
        /// </summary>
        private readonly LoadedValueStore _loadedValues;
        /// <summary>
        /// Built over the same value store as this object, so its cached original-invoice lookups
        /// are dropped together with the others on reload.
        /// </summary>
        private readonly AmendedInvoiceLinkMemberValueHelper _amendedInvoiceHelper;
        /// <summary>
        /// Keeps the snapshot of original values taken in OnSaved, ReadKnockoffObjectValues and on
        /// IsSSTBadDebt changes. Its IsClearKnockoffNeeded and IsPropertyChangedAfterKnockoff
        /// checks compare the current state against that snapshot.
        /// </summary>
        private readonly PayForObjectValidationHelper<ARMatchedData> _knockoffHelper = new();
        /// <summary>
        /// These fields are written by ReadKnockoffObjectValues alongside the helper's own
        /// snapshot.
        /// </summary>
        private bool _oldDeferredVAT;
        private string _oldReferenceNo;
        private TaxCodes _oldTaxCode;
        private string _oldDescription;
        private Project _oldProject;
        /// <summary>
        /// The store must be created before the helper, because the helper is constructed over it.
        /// </summary>
        public Invoices(Session session) : base(session, DRCR.DR, "INV") {
            _loadedValues = new LoadedValueStore();
            _amendedInvoiceHelper = new AmendedInvoiceLinkMemberValueHelper(_loadedValues);
        }

        /// <summary>
        /// Holds the PostingDate value an existing invoice had before its first change in this
        /// instance. MinValue means nothing has been recorded yet. OnChanged only writes it while
        /// it is still MinValue, so later edits do not overwrite the first original date.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        private string _ExportCountry;
        private string fDocCode;
        private DateTime fDocDate;
        private DateTime fPostingDate;
        private string fInvoiceTo;
        private Terms fTerm;
        private DateTime fDueDate;
        private DateTime fForecastDueDate;
        private decimal fBalance;
        private decimal _TotalServiceAmount;
        private decimal _TotalServiceAmountLocal;
        private XPCollection<ARMatchedData> _MatchedDataCollection;
        private DateTime _GSTReverseDate;
        bool fIsSSTBadDebt = false;
        private bool _IsFinanceChargeInv;
        private PropertyManagementBilling fPropertyManagementBilling;
        /// <summary>
        /// Refreshed to NetTotalAmount after each save and exposed through
        /// IDebtorCreditControl.PreviousNetTotalAmount.
        /// </summary>
        private decimal fPreviousNetTotalAmount;
        /// <summary>
        /// Tri-state cache for AllowChangeDetailItemAfterKnockoff; null means it has not been
        /// computed yet.
        /// </summary>
        bool? allowChangeDetailItemAfterKnockoff = null;
        private bool _IsDeferredVAT;
        private bool _IsESales;
        /// <summary>
        /// When true, OnSaving leaves existing knock-offs in place. OnChanged sets it whenever
        /// PropertyManagementBilling is assigned.
        /// </summary>
        private bool _CanSkipClearKnockoff = false;
        /// <summary>
        /// Audit flag: true only when FromDocType is empty. It is recomputed on load and whenever
        /// FromDocType changes.
        /// </summary>
        bool _isObjectToAudit = true;
        /// <summary>
        /// Copies Details into a new list on every access, so callers cannot change the collection
        /// through it.
        /// </summary>
        protected override IList<ARDocDetail> DetailItems { get { return Details.ToList<ARDocDetail>(); } }
        protected override IList DetailsCollection { get => Details; }
        protected override string Code => DocCode;
        protected override DateTime Date { get => DocDate; set => DocDate = value; }

        /// <summary>
        /// Stored in the InvoiceCode column under a unique index. The uniqueness rule only checks
        /// invoices with an empty FromDocType. OnSaving generates a code when this is left empty.
        /// </summary>
        [Indexed(Name = "UQ__Invoices__0D9D7FF304859529", Unique = true), Size(30), DisplayName("Invoice No"), AutoDocCode(TableName = "Invoices", DateField = "PostingDate", ProjectField = "Project")]
        [Persistent("InvoiceCode"), EditorAlias("SysaVelAutoCodeEditor")]
        [RuleUniqueValue(TargetCriteria = "IsNullOrEmpty(FromDocType)", CustomMessageTemplate = "Invoice '{DocCode}' already exists.")]
        [NonCloneable]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public string DocCode {
            get => fDocCode;
            set => SetPropertyValue(nameof(DocCode), ref fDocCode, value);
        }

        /// <summary>
        /// Through OnChanged, setting this also sets PostingDate, which in turn recomputes DueDate.
        /// </summary>
        [DisplayName("Date")]
        [Persistent("InvoiceDate")]
        [EditorAlias("DocDatePropertyEditor")]
        [NonCloneable]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public DateTime DocDate {
            get => fDocDate;
            set => SetPropertyValue(nameof(DocDate), ref fDocDate, value);
        }

        /// <summary>
        /// A change here, or to Term, makes OnChanged recompute DueDate from this date.
        /// </summary>
        [RuleRequiredField, RulePostingPeriod, RuleCutoffDate]
        [VisibleInListView(false), NonCloneable]
        [ExcelTemplateMember]
        public DateTime PostingDate {
            get => fPostingDate;
            set => SetPropertyValue(nameof(PostingDate), ref fPostingDate, value);
        }

        [DisplayName("To"), Size(-1), ExcelTemplateMember]
        [VisibleInListView(false)]
        public string InvoiceTo {
            get => fInvoiceTo;
            set => SetPropertyValue(nameof(InvoiceTo), ref fInvoiceTo, value);
        }

        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [Persistent("TermId")]
        public Terms Term {
            get => fTerm;
            set => SetPropertyValue(nameof(Term), ref fTerm, value);
        }

        /// <summary>
        /// Read-only in the UI; UpdateDueDate derives it from PostingDate and Term.
        /// </summary>
        [NonCloneable]
        [VisibleInListView(false), ExcelTemplateMember]
        [ModelDefault("AllowEdit", "false")]
        public DateTime DueDate {
            get => fDueDate;
            set => SetPropertyValue(nameof(DueDate), ref fDueDate, value);
        }

        [NonCloneable]
        [ExcelTemplateMember]
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false), SysaVelModule3Member(ModuleValue3.CashFlowForecast)]
        [ModelDefault("AllowEdit", "false")]
        public DateTime ForecastDueDate {
            get => fForecastDueDate;
            set => SetPropertyValue(nameof(ForecastDueDate), ref fForecastDueDate, value);
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string ExportCountry {
            get => _ExportCountry;
            set => SetPropertyValue(nameof(ExportCountry), ref _ExportCountry, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [NonCloneable]
        public decimal Balance {
            get => fBalance;
            set => SetPropertyValue(nameof(Balance), ref fBalance, value);
        }

        /// <summary>
        /// Adds up the Payment of matched rows whose PaymentId points to a Receipt flagged
        /// IsDepositDoc. For example, a match of 100 against a deposit receipt and 50 against an
        /// ordinary receipt gives 100. The value is computed once and stays cached until OnLoaded
        /// clears the store.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal MatchedDeposit {
            get {
                if (!_loadedValues.IsPropertyLoaded(nameof(MatchedDeposit))) {
                    var val = MatchedDataCollection.Join(Session.Query<Receipt>(), m => m.PaymentId, r => r.Id, (m, r) => new { m, r }).Where(a => a.r.IsDepositDoc).Sum(a => a.m.Payment);
                    _loadedValues.SetPropertyValue(nameof(MatchedDeposit), val);
                }
                return _loadedValues.GetPropertyValue<decimal>(nameof(MatchedDeposit));
            }
        }

        /// <summary>
        /// Same join and cache as MatchedDeposit, but it sums PaymentLocal, the local-currency
        /// amounts.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal MatchedDepositLocal {
            get {
                if (!_loadedValues.IsPropertyLoaded(nameof(MatchedDepositLocal))) {
                    var val = MatchedDataCollection.Join(Session.Query<Receipt>(), m => m.PaymentId, r => r.Id, (m, r) => new { m, r }).Where(a => a.r.IsDepositDoc).Sum(a => a.m.PaymentLocal);
                    _loadedValues.SetPropertyValue(nameof(MatchedDepositLocal), val);
                }
                return _loadedValues.GetPropertyValue<decimal>(nameof(MatchedDepositLocal));
            }
        }

        /// <summary>
        /// True when at least one detail line has a tax code described as SVTD with a rate above
        /// zero. Zero-rated service-tax lines do not count.
        /// </summary>
        public virtual bool HasServiceTax() {
            var svTaxRCC = Details.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == TaxDescription.SVTD && o.TaxRate > decimal.Zero).FirstOrDefault();
            return svTaxRCC != null;
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [Country("MY"), CalculatedValue(typeof(TotalServiceAmountCalculator))]
        public decimal TotalServiceAmount {
            get => _TotalServiceAmount;
            set => SetPropertyValue(nameof(TotalServiceAmount), ref _TotalServiceAmount, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [Country("MY"), CalculatedValue(typeof(TotalServiceAmountLocalCalculator))]
        public decimal TotalServiceAmountLocal {
            get => _TotalServiceAmountLocal;
            set => SetPropertyValue(nameof(TotalServiceAmountLocal), ref _TotalServiceAmountLocal, value);
        }

        /// <summary>
        /// Hands the detail lines to withholding-VAT processing as its source items.
        /// </summary>
        IEnumerable<IWVat> ISupportWVat.WVatDetails => Details;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [CalculatedValue(typeof(WVatTotalAmountCalculator))]
        [SysaVelModule2Member(ModuleValue2.PHFinance)]
        public decimal WVatTotalAmount {
            get => GetPropertyValue<decimal>(nameof(WVatTotalAmount));
            set => SetPropertyValue(nameof(WVatTotalAmount), value);
        }

        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [CalculatedValue(typeof(WVatTotalAmountLocalCalculator))]
        [SysaVelModule2Member(ModuleValue2.PHFinance)]
        public decimal WVatTotalAmountLocal {
            get => GetPropertyValue<decimal>(nameof(WVatTotalAmountLocal));
            set => SetPropertyValue(nameof(WVatTotalAmountLocal), value);
        }

        /// <summary>
        /// Matched rows are not an association. The collection is built lazily on first access by
        /// querying ARMatchedData whose PayForId equals this invoice's Id, and the same instance is
        /// reused afterwards. The UI cannot add or remove rows.
        /// </summary>
        [Aggregated, VisibleInDetailView(false)]
        [CollectionOperationSet(AllowRemove = false, AllowAdd = false)]
        [SerializationStrategy(SerializeStrategy.Ignore)]
        public XPCollection<ARMatchedData> MatchedDataCollection {
            get {
                if (_MatchedDataCollection == null)
                    _MatchedDataCollection = new XPCollection<ARMatchedData>(Session, new BinaryOperator(nameof(ARMatchedData.PayForId), Id));

                return _MatchedDataCollection;
            }
        }

        /// <summary>
        /// Example: DueAmount 1000, TotalPaid 600, AdjustmentAmount 50, WTaxTotalAmount 20 and
        /// WVatTotalAmount 0 give an Outstanding of 330.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [NonPersistent]
        public decimal Outstanding => DueAmount - TotalPaid - AdjustmentAmount - WTaxTotalAmount - WVatTotalAmount;

        /// <summary>
        /// A stored figure; nothing in this class computes it.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false), NonCloneable]
        public decimal TotalPaid {
            get => GetPropertyValue<decimal>(nameof(TotalPaid));
            set => SetPropertyValue(nameof(TotalPaid), value);
        }

        [VisibleInDetailView(false), VisibleInListView(false), NonCloneable]
        public decimal AdjustmentAmount {
            get => GetPropertyValue<decimal>(nameof(AdjustmentAmount));
            set => SetPropertyValue(nameof(AdjustmentAmount), value);
        }

        [VisibleInDetailView(false), VisibleInListView(false), NonCloneable]
        public decimal TotalMatchedAmount {
            get => GetPropertyValue<decimal>(nameof(TotalMatchedAmount));
            set => SetPropertyValue(nameof(TotalMatchedAmount), value);
        }

        /// <summary>
        /// MinValue means unset. In that case CollectGLPostingItems uses TaxDate on the deposit tax
        /// lines.
        /// </summary>
        [NonCloneable]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [DbType("date"), RuleTaxableDate, ExcelTemplateMember]
        public DateTime GSTReverseDate {
            get => _GSTReverseDate;
            set => SetPropertyValue(nameof(GSTReverseDate), ref _GSTReverseDate, value);
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.BOPH), Country("IN")]
        [DisplayName("Different Palce of Supply")]
        [ToolTip("Place of supply is different from the location of recipient.")]
        [ImmediatePostData]
        public bool IsDifferentPOS {
            get => GetPropertyValue<bool>(nameof(IsDifferentPOS));
            set => SetPropertyValue(nameof(IsDifferentPOS), value);
        }

        [Size(100), VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.BOPH), Country("IN")]
        [ToolTip("Place of Supply(only if different from the location of recipient)")]
        [Appearance("Invoices_PlaceOfSupply_Disabled", Enabled = false, Criteria = "IsDifferentPOS = False")]
        [Persistent("PlaceOfSupplyId")]
        public State PlaceOfSupply {
            get => GetPropertyValue<State>(nameof(PlaceOfSupply));
            set => SetPropertyValue(nameof(PlaceOfSupply), value);
        }

        [ToolTip("Indicate if supply attracts reverse charge.")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.BOPH), Country("IN")]
        public bool ReverseCharge {
            get => GetPropertyValue<bool>(nameof(ReverseCharge));
            set => SetPropertyValue(nameof(ReverseCharge), value);
        }

        [ToolTip("Tax on this invoice is paid under provisional assessment.")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.BOPH), Country("IN")]
        public bool IsPaidUnderPA {
            get => GetPropertyValue<bool>(nameof(IsPaidUnderPA));
            set => SetPropertyValue(nameof(IsPaidUnderPA), value);
        }

        [DisplayName("E-GSTIN"), ToolTip("GSTIN of e-commerce operator(if aplicable).")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.BOPH), Country("IN")]
        public string EGSTIN {
            get => GetPropertyValue<string>(nameof(EGSTIN));
            set => SetPropertyValue(nameof(EGSTIN), value);
        }

        /// <summary>
        /// Clearing the flag outside load and save also removes the OriginalInvoice link. Setting
        /// it to true leaves the link untouched.
        /// </summary>
        [DisplayName("Amended from Original Invoice"), ToolTip("Amended from Original Invoice.")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.BOPH), Country("IN")]
        [ImmediatePostData, NonCloneable]
        public bool IsAmendedInvoice {
            get => GetPropertyValue<bool>(nameof(IsAmendedInvoice));
            set {
                SetPropertyValue(nameof(IsAmendedInvoice), value);
                if (!IsSaving && !IsLoading) {
                    if (value == false) {
                        OriginalInvoice = null;
                    }
                }
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.BOPH), Country("IN")]
        [NonCloneable]
        public bool IsLinkedWithAmendedInvoice {
            get => GetPropertyValue<bool>(nameof(IsLinkedWithAmendedInvoice));
            set => SetPropertyValue(nameof(IsLinkedWithAmendedInvoice), value);
        }

        /// <summary>
        /// Not stored on this row. The value is read and written through the helper, keyed by this
        /// invoice's Id; OnDeleting removes the matching AmendedInvoiceLink rows. An invalidated
        /// object returns null without touching the session. The lookup only offers cancelled
        /// invoices that are not yet linked.
        /// </summary>
        [NonPersistent]
        [NonCloneable]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule1Member(ModuleValue.BOPH), Country("IN")]
        [DataSourceCriteria("IsCancelled = True And IsLinkedWithAmendedInvoice = False")]
        [Appearance("Invoices_OriginalInvoice_Disabled", Enabled = false, Criteria = "IsAmendedInvoice = False")]
        public Invoices OriginalInvoice {
            get {
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                    return _amendedInvoiceHelper.GetOriginalInvoice(Session, Id);
                return null;
            }
            set {
                _amendedInvoiceHelper.SetOriginalInvoice(Session, Id, value);
                RaisePropertyChangedEvent(nameof(OriginalInvoice));
            }
        }

        /// <summary>
        /// Aggregated, so detail lines are saved and deleted together with the invoice.
        /// </summary>
        [Association("Invoice-Details"), Aggregated, DisplayName("Details"),
         ExcelTemplateMember]
        public XPCollection<InvoiceDetails> Details => GetCollection<InvoiceDetails>(nameof(Details));

        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        public bool IsFinanceChargeInv {
            get => _IsFinanceChargeInv;
            set => SetPropertyValue(nameof(IsFinanceChargeInv), ref _IsFinanceChargeInv, value);
        }

        /// <summary>
        /// New objects always return true and nothing is cached. For saved objects the value is
        /// computed once and then kept: true when nothing is matched, or when the system setting
        /// allows changes after knock-off.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public bool AllowChangeDetailItemAfterKnockoff {
            get {
                if (!Session.IsNewObject(this) && allowChangeDetailItemAfterKnockoff == null) {
                    bool isMatched = _knockoffHelper.IsMatched(Session, this);
                    bool allowModify = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                    allowChangeDetailItemAfterKnockoff = !isMatched || allowModify;
                }
                return allowChangeDetailItemAfterKnockoff ?? true;
            }
        }

        /// <summary>
        /// Appends deposit tax reversals to the base posting items. For each deposit knock-off, the
        /// tax part of the tax-inclusive amount is amount × rate ÷ (1 + rate); for example, 106 at
        /// rate 0.06 gives 6. The local amount is that tax times the item's currency rate, and both
        /// are rounded by AdjustmentHelper.RoundUp.
        /// </summary>
        protected override void CollectGLPostingItems(CollectGLPostingItemsArguments args) {
            base.CollectGLPostingItems(args);

            // Reversals are only added while the existing knock-off is kept. When the helper
            // reports that it must be cleared, no deposit lines are posted.
            if (!_knockoffHelper.IsClearKnockoffNeeded(Session, this)) {
                var matchedDepositKnockoffInq = new DepositKnockoffInquiry();
                var matchedDepositKnockoffDetails = matchedDepositKnockoffInq.GetDepositKnockoffItems(Session, Id);
                foreach (var item in matchedDepositKnockoffDetails) {
                    var taxCode = item.TaxCode;
                    var taxAmount = AdjustmentHelper.RoundUp(item.KnockoffAmount * item.TaxRate / (decimal.One + item.TaxRate));
                    var taxAmountLocal = AdjustmentHelper.RoundUp(taxAmount * item.CurrencyRate);

                    // A nonzero tax amount needs a GL account on the tax code to post against; a
                    // zero amount may post without one.
                    if (taxCode.GLAccount == null && taxAmount != decimal.Zero)
                        throw new TaxCodeGLAccountNotDefinedException(taxCode.Id, taxCode.TaxCode);

                    // This line and the next post the same amount with opposite signs: negative to
                    // the tax code's account, positive to the GSTFromDeposit preset account, so
                    // they net to zero. GroupPosting false keeps them as separate entries.
                    var depositNegativeAmount = new DepositAccountDetailItem(Id) { Doc = this, Description = Description, ReferenceNo = ReferenceNo, Department = Department, CostCentre = CostCentre, Project = Project, Amount = -taxAmount, AmountLocal = -taxAmountLocal, NetAmount = -taxAmount, NetAmountLocal = -taxAmountLocal, SubAmount = -taxAmount, SubAmountLocal = -taxAmountLocal, TaxExclusiveAmount = -taxAmount, TaxExclusiveAmountLocal = -taxAmountLocal, GLAccount = taxCode.GLAccount, GSTReverseDate = GSTReverseDate <= DateTime.MinValue ? TaxDate : GSTReverseDate, GroupPosting = false };
                    var gstFromDepositPostive = new DepositAccountDetailItem(Id) { Doc = this, Description = Description, ReferenceNo = ReferenceNo, Department = Department, CostCentre = CostCentre, Project = Project, Amount = taxAmount, AmountLocal = taxAmountLocal, NetAmount = taxAmount, NetAmountLocal = taxAmountLocal, SubAmount = taxAmount, SubAmountLocal = taxAmountLocal, TaxExclusiveAmount = taxAmount, TaxExclusiveAmountLocal = taxAmountLocal, GLAccount = GSTSetting.GetPresetAccount(Session, GSTPresetAccountType.GSTFromDeposit), GSTReverseDate = GSTReverseDate <= DateTime.MinValue ? TaxDate : GSTReverseDate, GroupPosting = false };
                    args.PostingItems.Add(depositNegativeAmount);
                    args.PostingItems.Add(gstFromDepositPostive);
                }
            }
        }

        /// <summary>
        /// Assigning this makes OnChanged set CanSkipClearKnockoff, so the next save keeps existing
        /// matches.
        /// </summary>
        [Association(typeof(PropertyManagementBilling))]
        [Persistent("PropertyManagementBillingId")]
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        [NonCloneable]
        public PropertyManagementBilling PropertyManagementBilling {
            get => fPropertyManagementBilling;
            set => SetPropertyValue(nameof(PropertyManagementBilling), ref fPropertyManagementBilling, value);
        }

        [NonPersistent, Browsable(false)]
        public bool CanSkipClearKnockoff {
            get => _CanSkipClearKnockoff;
            set => _CanSkipClearKnockoff = value;
        }

        /// <summary>
        /// Drives a delete-only error that fires when this returns false. It returns true when the
        /// meter billing module is off, when no MeterBillingListDetails row references this
        /// invoice, or when the row found is already marked deleted in this session. It returns
        /// false only when a live row points here.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "Invoice '{DocCode}' is posted from Meter Billing, deletion in Customer Invoice is not allowed.", ResultType = ValidationResultType.Error, TargetContextIDs = "Delete")]
        public bool IsPostedFromMeterBilling {
            get {
                if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.PLMeterBilling, ModuleType.Billing))
                    return true;
                object meterBillingListDetails = Session.FindObject<MeterBillingListDetails>(CriteriaOperator.Parse("Invoice = ?", this));
                if (meterBillingListDetails != null && Session.IsObjectMarkedDeleted(meterBillingListDetails))
                    return true;
                return meterBillingListDetails == null;
            }

        }

        /// <summary>
        /// Drives a save and delete error for invoices not posted from another document. It returns
        /// true when no knock-off is affected. When the knock-off would be cleared or a watched
        /// property changed, the result is the AllowModifyAfterKnockOff setting.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "Invoice '{DocCode}' is already knocked-off. Modification is not allowed.", ResultType = ValidationResultType.Error, TargetContextIDs = "Save;Delete", TargetCriteria = "IsNullOrEmpty(FromDocType)")]
        public bool AllowModifyAfterKnockoff {
            get {
                bool result = _knockoffHelper.IsClearKnockoffNeeded(Session, this) || _knockoffHelper.IsPropertyChangedAfterKnockoff(Session, this);
                if (result) {
                    bool allowModify = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                    return allowModify;
                }
                return true;
            }
        }

        /// <summary>
        /// The rule is inverted, so the warning appears when this is true. That happens only when
        /// the setting allows modification and a knock-off is affected, which is exactly when
        /// OnSaving will clear the matches.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "{DocCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning, TargetContextIDs = "Save", InvertResult = true, TargetCriteria = "IsNullOrEmpty(FromDocType)")]
        public bool ClearMatchedNeeded {
            get {
                if (SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false)) {
                    bool result = _knockoffHelper.IsClearKnockoffNeeded(Session, this) || _knockoffHelper.IsPropertyChangedAfterKnockoff(Session, this);
                    return result;
                }
                return false;
            }
        }

        /// <summary>
        /// Inverted warning shown on delete whenever any matched data exists, because OnDeleting
        /// clears it.
        /// </summary>
        [RuleFromBoolProperty(CustomMessageTemplate = "{DocCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning, TargetContextIDs = "Delete", InvertResult = true, TargetCriteria = "IsNullOrEmpty(FromDocType)"), NonPersistent, Browsable(false)]
        public bool IsDeletingMatched {
            get {
                bool isMatched = _knockoffHelper.IsMatched(Session, this);
                return isMatched;
            }
        }

        #region Bad Debt SST
        /// <summary>
        /// Inverted rule: while true, the invoice cannot be saved or deleted. Changing the flag
        /// re-reads the knock-off snapshot in OnChanged.
        /// </summary>
        [Country("MY")]
        [SysaVelModule1Member(ModuleValue.BOPH)]
        [RuleFromBoolProperty(CustomMessageTemplate = "This invoice has been set as bad debt relief. Modification is not allowed.", ResultType = ValidationResultType.Error, TargetContextIDs = "Save;Delete", InvertResult = true)]
        [Browsable(false)]
        [ImmediatePostData]
        public bool IsSSTBadDebt {
            get => fIsSSTBadDebt;
            set => SetPropertyValue(nameof(IsSSTBadDebt), ref fIsSSTBadDebt, value);
        }
        #endregion
        /// <summary>
        /// The snapshot taken here is the baseline for the next change check.
        /// fPreviousNetTotalAmount is updated after the base call, so base handlers still see the
        /// previous total.
        /// </summary>
        protected override void OnSaved() {
            _knockoffHelper.ReadOriginalValues(this);
            base.OnSaved();
            fPreviousNetTotalAmount = NetTotalAmount;
        }

        /// <summary>
        /// Status captions are added in a fixed order, and several can apply at once: posted from
        /// sales, finance charge, cancelled, SST bad debt.
        /// </summary>
        protected override List<string> GetObjectStatusValues() {
            var list = new List<string>();
            if (!string.IsNullOrEmpty(FromDocType))
                list.Add(CaptionHelper.GetDisplayText(ObjectStatus.PostedFromSales));
            if (IsFinanceChargeInv)
                list.Add(CaptionHelper.GetDisplayText(ObjectStatus.FinanceCharge));
            if (IsCancelled)
                list.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            if (IsSSTBadDebt)
                list.Add(CaptionHelper.GetDisplayText(ObjectStatus.SSTBadDebt));
            return list;
        }

        /// <summary>
        /// Matches are cleared first, then every AmendedInvoiceLink row whose InvoiceId is this
        /// invoice is deleted, and only then the base deletion runs.
        /// </summary>
        protected override void OnDeleting() {
            _knockoffHelper.ClearKnockoff(Session, this);

            //Delete GLAmendedInvoice Detail for NewInvoice
            var glAmendedInv = new XPCollection<AmendedInvoiceLink>(Session, new BinaryOperator("InvoiceId", Id));
            Session.Delete(glAmendedInv);

            base.OnDeleting();
        }

        /// <summary>
        /// Clearing the cache lets deposit totals and original-invoice lookups reflect the reloaded
        /// data.
        /// </summary>
        protected override void OnLoaded() {
            base.OnLoaded();
            _loadedValues.Clear();
            _isObjectToAudit = string.IsNullOrEmpty(FromDocType);
        }

        /// <summary>
        /// DueDate is refreshed on every save. The remaining checks run only for a root object that
        /// is not being deleted.
        /// </summary>
        protected override void OnSaving() {
            UpdateDueDate(PostingDate);
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this)) {
                // An invoice without a customer cannot be saved; this throws a localized
                // user-facing error.
                if (Debtor == null)
                    throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectCustomer"));
                // Clears matches when the knock-off is invalidated or watched properties changed,
                // unless a property-management billing assignment set the skip flag.
                if (!CanSkipClearKnockoff && (_knockoffHelper.IsClearKnockoffNeeded(Session, this) || _knockoffHelper.IsPropertyChangedAfterKnockoff(Session, this) || ClearMatchedNeeded))
                    _knockoffHelper.ClearKnockoff(Session, this);
                // The code is generated from DocDate and Project, the same inputs
                // IUniqueKey.GetNextCode uses.
                if (string.IsNullOrEmpty(DocCode))
                    DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
            }
            base.OnSaving();
        }

        /// <summary>
        /// A public entry point for taking the knock-off baseline. Detail lines only snapshot
        /// themselves for invoices that already exist in the database.
        /// </summary>
        public void ReadKnockoffObjectValues() {
            _knockoffHelper.ReadOriginalValues(this);
            _oldDeferredVAT = IsDeferredVAT;
            _oldReferenceNo = ReferenceNo;
            _oldDescription = Description;
            _oldProject = Project;
            if (this is PastInvoices)
                _oldTaxCode = (this as PastInvoices).TaxCode;
            if (!Session.IsNewObject(this)) {
                Details.ToList().ForEach(a => a.ReadOriginalValues());
            }
        }

        /// <summary>
        /// Term is set before the dates so that the due-date recalculations triggered by the
        /// PostingDate and DocDate assignments use the default term.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
            Term = Terms.GetDefault(Session);
            PostingDate = AppData.WorkingDate;
            DocDate = AppData.WorkingDate;
            UpdateDueDate(PostingDate);
        }

        /// <summary>
        /// Delegates to the shared due-date logic, which works from the given date and the
        /// invoice's Term.
        /// </summary>
        public void UpdateDueDate(DateTime asOfDate) {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        /// <summary>
        /// Assigning Term or PostingDate here re-enters OnChanged, so a debtor change also ends in
        /// a DueDate recomputation.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(Debtor)) {
                Debtors debtor = Debtor;
                // With no debtor, the term and sales person fall back to their defaults and the
                // address becomes empty.
                Term = debtor == null ? Terms.GetDefault(Session) : debtor.Term;
                InvoiceTo = debtor == null ? string.Empty : debtor.FullAddress;
                SalesPerson = (Debtor == null) ? SalesPersons.GetDefault(Session) : Debtor.SalesPerson;
            } else if (propertyName == nameof(PostingDate) || propertyName == nameof(Term)) {
                UpdateDueDate(PostingDate);

                // The old value is only recorded for existing invoices and only for PostingDate
                // changes; a Term change does not set it.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(PostingDate))
                    DefaultTransactionDate = (DateTime)oldValue;
            } else if (propertyName == nameof(DocDate)) {
                // The copy triggers the PostingDate branch, which recomputes DueDate.
                PostingDate = DocDate;
            } else if (propertyName == nameof(FromDocType)) {
                _isObjectToAudit = string.IsNullOrEmpty(FromDocType);
            }
            {
                // Deferred VAT is copied from the debtor only on a debtor change outside load and
                // save, and only for a new invoice or when the invoice currency differs from the
                // debtor's.
                if (!IsLoading && !IsSaving && Debtor != null)
                    if (IsNew || Currency != Debtor.Currency) {
                        if (propertyName == nameof(Debtor)) {
                            IsDeferredVAT = Debtor.IsDeferredVAT;
                        }
                    }
            }
            if (propertyName == nameof(PropertyManagementBilling))
                CanSkipClearKnockoff = true;
            // Re-reading the snapshot after the bad-debt flag changes keeps that change from
            // counting as a post-knock-off modification.
            if (nameof(IsSSTBadDebt) == propertyName) {
                _knockoffHelper.ReadOriginalValues(this);
            }
        }

        [Country("PH")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ImmediatePostData]
        [DisplayName("e-Sales")]
        public bool IsESales {
            get => _IsESales;
            set => SetPropertyValue(nameof(IsESales), ref _IsESales, value);
        }

        #region IKnockoffObject
        Guid IKnockoffObject.KnockoffRefId => Id;
        IAccountDoc IKnockoffObject.Doc => this;
        GLAccount IKnockoffObject.KnockoffAccount => Debtor == null ? null : Debtor.GLAccount;
        /// <summary>
        /// The knock-off amount excludes withholding. For example, DueAmount 1000 with WTax 20 and
        /// WVat 10 gives 970.
        /// </summary>
        decimal IKnockoffObject.Amount => DueAmount - WTaxTotalAmount - WVatTotalAmount;
        decimal IKnockoffObject.AmountLocal => DueAmountLocal - WTaxTotalAmountLocal - WVatTotalAmountLocal;
        #endregion

        #region IDebtorCreditControl/ICreditControl
        /// <summary>
        /// Uses the document-currency total for foreign-currency invoices and the local total
        /// otherwise. Saved invoices subtract the amounts already matched. For example, 1000 with
        /// 400 matched needs 600 of credit.
        /// </summary>
        decimal ICreditControl.CreditRequired {
            get {
                decimal currentInvAmount;

                if (Currency.IsForeign)
                    currentInvAmount = NetTotalAmount;
                else
                    currentInvAmount = NetTotalAmountLocal;

                if (!Session.IsNewObject(this)) {
                    decimal matchedAmount;
                    if (Currency.IsForeign)
                        matchedAmount = MatchedDataCollection.Sum(o => o.PayForDocNetTotalAmount);
                    else
                        matchedAmount = MatchedDataCollection.Sum(o => o.PayForAmountLocal);

                    currentInvAmount -= matchedAmount;
                }
                return currentInvAmount;
            }
        }


        decimal IDebtorCreditControl.PreviousNetTotalAmount {
            get => fPreviousNetTotalAmount;
            set => fPreviousNetTotalAmount = value;
        }
        #endregion
        /// <summary>
        /// Names the invoice header table and its detail table.
        /// </summary>
        public TableType[] TableTypes() {
            return new TableType[] { TableType.Invoices, TableType.InvoiceDetails };
        }

        #region ITaxableDoc
        /// <summary>
        /// Any detail with a tax code counts as taxable, even when the rate is zero.
        /// </summary>
        bool ITaxableDoc.IsTaxable() {
            return Details.Any(o => o.TaxCode != null);
        }
        #endregion

        #region IDeferredVAT
        [VisibleInListView(false)]
        [Country("PH")]
        [ExcelTemplateMember(Index = 30)]
        [ImmediatePostData]
        [DisplayName("Deferred VAT")]
        [SysaVelModule1Member(ModuleValue.BOPH)]
        public bool IsDeferredVAT {
            get => _IsDeferredVAT;
            set {
                SetPropertyValue(nameof(IsDeferredVAT), ref _IsDeferredVAT, value);
            }
        }

        /// <summary>
        /// Builds a new array of the current detail lines on each access.
        /// </summary>
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems => Details.ToArray<ITaxableAccountDetailItem>();
        #endregion

        #region IIsObjectToAudit
        bool IIsObjectToAudit.IsObjectToAudit() {
            return _isObjectToAudit;
        }
        #endregion

        #region ISupportOnlinePayment
        string ISupportOnlinePayment.PayForCode => DocCode;
        #endregion

        /// <summary>
        /// Only lines with a GL account are returned. Invoices supply no stock item details.
        /// </summary>
        List<ARDocDetail> IAfterKnockoffControl.ARDocDetails => Details.Where(o => o.GLAccount != null).ToList<ARDocDetail>();
        List<DetailBaseObject> IAfterKnockoffControl.StockItemDetails => null;

        #region IUniqueKey
        string IUniqueKey.GetCurrentCode() {
            return DocCode;
        }

        /// <summary>
        /// Always overwrites DocCode, even when one is already set.
        /// </summary>
        void IUniqueKey.GetNextCode() {
            DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
        }

        /// <summary>
        /// These names match the unique index and the InvoiceCode column mapping on DocCode.
        /// </summary>
        string IUniqueKey.TableName => "Invoices";

        string IUniqueKey.DocCodeColumnName => "InvoiceCode";

        string IUniqueKey.DocCodePropertyName => "DocCode";
        #endregion

        #region IRecurring
        string IRecurring.DocCode { get => DocCode; set => DocCode = value; }
        /// <summary>
        /// Recurring generation uses the net total, not DueAmount.
        /// </summary>
        decimal IRecurring.Amount => NetTotalAmount;
        DateTime IRecurring.DocDate { get => DocDate; set => DocDate = value; }
        #endregion

        #region BIRClassification
        /// <summary>
        /// True when any detail line carries a withholding VAT code; it enables the BIR
        /// classification warning.
        /// </summary>
        [Browsable(false), NonPersistent]
        public bool HasWVat => Details.Where(a => a.WVatCode != null).Any();

        [RuleFromBoolProperty(CustomMessageTemplate = "Witbholding VAT Amount is reflected but Customer BIR Classification is not categorized as 'Government'.",
                              ResultType = ValidationResultType.Warning, TargetContextIDs = "Save",
                              TargetCriteria = "HasWVat = True")]
        [Browsable(false), NonPersistent]
        public bool IsBIRGovernment {
            get {
                if (Debtor != null)
                    return Debtor.BIRClassification?.WACate == WithholdingAgentCategory.Government;
                return false;
            }
        }
        #endregion
    }
}
