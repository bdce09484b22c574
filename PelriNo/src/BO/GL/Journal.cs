/*
 * Defines the Journal Entry document, a persistent general-ledger voucher whose lines live in
 * Details. OnSaving fills the date and code, absorbs a debit/credit gap of exactly 0.01 in foreign
 * and local totals, and then posts the document through GLPostingHelper. OnDeleting removes the GL
 * postings and, for an SST bad-debt journal, clears the flag on the source sales document.
 * OnChanged keeps TaxDate, line forex dates and the exchange rates in step with DocDate, Currency
 * and the rate type. The interface members report header values, validation results and the
 * posting items that CollectGLPostingItems builds line by line.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Xpo;
using DevExpress.ExpressApp.CloneObject;
using PelriNo.Common;
using PelriNo.Interfaces;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using System.Collections;
using PelriNo.Calculators;
using PelriNo.ValidationRules;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Helpers;
using System.Collections.Generic;
using DevExpress.ExpressApp.Actions;
using System.Linq;
using PelriNo.BO.AR;
using PelriNo.BO.Sales;
using System;
using PelriNo.BO.Others;
using PelriNo.Attributes;
using PelriNo.Helpers;
using PelriNo.BO.Base;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// The save rule Journal_TotalDebitEqualsTotalCredit reads isDebitCreditEqual, so validating a
    /// save can itself run DoAdjustment. The class-level Appearance locks Currency and IsCancelled
    /// once any of the four bad-debt or unpaid-purchase flags is set.
    /// </summary>
    [SysaVelStarterPackModule("")]
    [SysaVelFreeModule]
    [SysaVelModule(ModuleValue.Accounting)]

    [NavigationItem("GL")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Journal Entries")]
    [ImageName("BO_JV")]
    [DefaultProperty("DocCode")]
    [Persistent("Journals")]
    [RuleCriteria("TotalDebit > 0 And TotalCredit > 0", CustomMessageTemplate = "Total amount must be greater than zero.")]
    [DefaultClassOptions]
    [FriendlyKeyProperty("DocCode")]
    [ModelDefault("IsCloneable", "True")]
    [JournalType("JV")]
    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [OnlineVideo(typeof(Journal))]
    [RuleCriteria("Journal_TotalDebitEqualsTotalCredit", DefaultContexts.Save, "isDebitCreditEqual", CustomMessageTemplate = "Total Debit({TotalDebit}) and Total Credit({TotalCredit}) is not tally.")]
    [Appearance("IsBadDebtJournal_Disabled", Enabled = false, Criteria = "IsBadDebtRelief Or IsBadDebtRecovery Or IsPaymentForUnpaidPurchase Or IsUnpaidPurchase", TargetItems = "Currency,IsCancelled")]
    public class Journal : DocBaseObject, ITaxableAccountDoc, IAccountDoc, IDocBase, IBaseObject, IDocDate, IReferenceSimple, ITaxInclusive, IMultiCurrency, IGLPostingHistory, IObjectStatus, IBadDebt, IBadDebtRecovery, IUnpaidPurchase, IPaymentForUnpaidPurchase, ITaxableDoc, ITaxDate, IImportedService, IGLPosting, ISupportDocBase, IUniqueKey, IMasterProject, ISupportProject, IMasterCostCentre, ISupportCostCentre
    {
        #region Non Peristence Properties

        // Holds the DocDate the journal had before its first date edit. OnChanged captures it
        // once, only for existing objects, so it stays MinValue for new journals and for journals
        // whose date was never edited.
        [Browsable(false)]
        [NonPersistent]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        bool _IsTaxInclusive;
        JournalEntryType _JournalEntryType;
        #endregion


        // Defaults are not set here. AfterConstruction sets them, and XPO calls it only for newly
        // created objects, not for ones loaded from the database.
        public Journal(Session session) : base(session) { }

        // All the work is skipped when the journal is marked deleted or when
        // ObjectSpaceHelper.IsRoot says it is not the root object. The order matters: the date
        // must exist before the code is generated from it, and both one-cent adjustments must run
        // before posting so the GL receives the adjusted amounts.
        protected override void OnSaving()
        {
            if (!(Session.IsObjectMarkedDeleted(this)))
            {
                if (ObjectSpaceHelper.IsRoot(this))
                {
                    if (Session.IsNewObject(this))
                    {
                        if (DocDate == DateTime.MinValue)
                            DocDate = AppData.WorkingDate;
                    }

                    // The generator is given DocDate and Project, so a blank code is filled only
                    // after the date default above. A code typed by the user is kept as it is.
                    if (string.IsNullOrEmpty(DocCode))
                        DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);

                    // DoAdjustment changes amounts only when the gap is exactly 0.01. Larger gaps
                    // pass through here unchanged and are caught by the save rule.
                    if (TotalDebit != TotalCredit)
                        DoAdjustment();

                    // The local totals are recomputed on every read from the header CurrencyRate,
                    // so they can be out by a cent even when the foreign totals agree.
                    if (TotalDebitLocal != TotalCreditLocal)
                        DoAdjustmentLocal();

                    // For a cancelled journal, Save is called on each line whose GLAccount.SACode
                    // is AR or AP. The null-conditional access skips lines that have no account.
                    if (IsCancelled)
                    {
                        foreach (JournalDetail JV in Details)
                        {
                            if (JV.GLAccount?.SACode == SAType.AR || JV.GLAccount?.SACode == SAType.AP)
                                JV.Save();
                        }
                    }

                    // Posting is skipped when IsDeleted is true, even though the outer check
                    // already excluded objects marked for deletion in the session.
                    if (!IsDeleted)
                        GLPostingHelper.PostDocToGL(Session, this, true);
                }
            }

            base.OnSaving();
        }

        protected override void OnSaved()
        {
            base.OnSaved();
        }

        protected override void OnDeleted()
        {
            base.OnDeleted();
        }

        // GL postings keyed by this journal's Id are removed before anything else. For an SST
        // bad-debt journal, only one line is inspected. The first non-null reference, in the order
        // BDInvoice, BDPastInvoice, BDARDN, BDPastARDN, BDBill, decides which document gets
        // IsSSTBadDebt set back to false.
        protected override void OnDeleting()
        {
            GLPostingHelper.CleanUp(Session, Id);

            if (IsSSTBadDebt)
            {
                // There is no ordering, so with several lines this takes whichever line the query
                // returns first.
                var badDebt = Session.Query<JournalDetail>().Where(o => o.Journal.Id == this.Id).FirstOrDefault();
                if (badDebt != null)
                {
                    if (badDebt.BDInvoice != null)
                    {
                        var inv = Session.Query<PelriNo.BO.AR.Invoices>().Where(o => o.Id == badDebt.BDInvoice.Id).FirstOrDefault();
                        inv.SetMemberValue("IsSSTBadDebt", false);
                    }
                    else if (badDebt.BDPastInvoice != null)
                    {
                        var inv = Session.Query<PelriNo.BO.AR.Invoices>().Where(o => o.Id == badDebt.BDPastInvoice.Id).FirstOrDefault();
                        inv.SetMemberValue("IsSSTBadDebt", false);
                    }
                    else if (badDebt.BDARDN != null)
                    {
                        var dn = Session.Query<PelriNo.BO.AR.ARDN>().Where(o => o.Id == badDebt.BDARDN.Id).FirstOrDefault();
                        dn.SetMemberValue("IsSSTBadDebt", false);
                    }
                    else if (badDebt.BDPastARDN != null)
                    {
                        var dn = Session.Query<PelriNo.BO.AR.ARDN>().Where(o => o.Id == badDebt.BDPastARDN.Id).FirstOrDefault();
                        dn.SetMemberValue("IsSSTBadDebt", false);
                    }
                    else if (badDebt.BDBill != null)
                    {
                        var cs = Session.Query<PelriNo.BO.Sales.CashSales>().Where(o => o.Id == badDebt.BDBill.Id).FirstOrDefault();
                        cs.SetMemberValue("IsSSTBadDebt", false);
                    }
                }
            }

            base.OnDeleting();
        }

        // Runs in three independent blocks: DocDate side effects, the rate refresh for DocDate,
        // Currency or JournalCurrencyRateType, and the ReverseRate to CurrencyRate conversion. The
        // block order matters, because assigning ReverseRate in the second block re-enters this
        // method and triggers the third block.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == "DocDate")
            {
                // Line forex posting dates follow the header date only for saved journals in a
                // foreign currency. New journals and local-currency journals leave the lines
                // alone.
                if (!Session.IsNewObject(this) && Currency != null && Currency.IsForeign)
                {
                    
                    foreach (JournalDetail jvd in Details)
                    {
                        jvd.UpdateForexPostingDate(DocDate);
                    }
                }
               
                // TaxDate always follows DocDate, so any TaxDate set by hand is overwritten the
                // next time DocDate changes.
                if (newValue != null)
                {
                    TaxDate = (DateTime)newValue;
                }

                if (!IsNew && DefaultTransactionDate == DateTime.MinValue)
                    DefaultTransactionDate = (System.DateTime)oldValue; // save original data upon 1st onchange to reset TransactionDate on cancel
            }

            if (propertyName == "DocDate" || propertyName == "Currency" || propertyName == nameof(JournalCurrencyRateType))
            {
                // Rates are never refreshed while the object is loading or saving, or for a local
                // currency. Because JournalCurrencyRateType is non-persistent and starts as NONE,
                // no rate is looked up until something sets the rate type.
                if (!IsLoading && !IsSaving && (Currency != null && Currency.IsForeign))
                {
                    switch (JournalCurrencyRateType)
                    {
                        case RateType.Purchase:
                            CurrencyRate = Currency.DefaultPurchaseRate;
                            ReverseRate = Currency.DefaultPurchaseReverseRate;
                            break;
                        case RateType.Sales:
                            CurrencyRate = Currency.DefaultSalesRate;
                            ReverseRate = Currency.DefaultSalesReverseRate;
                            break;
                        case RateType.PurchaseDate:
                            // The date-based lookup returns 0 or less when no rate covers DocDate,
                            // and then the currency's default purchase rate is used. The reverse
                            // rate has no such fallback, but the ReverseRate setter ignores values
                            // of 0 or less, so the previous reverse rate is kept.
                            var purchaseRate = Maint.Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                            if (purchaseRate <= 0) purchaseRate = Currency.DefaultPurchaseRate;
                            CurrencyRate = purchaseRate;
                            ReverseRate = Maint.Currencies.GetPurchaseCurrencyReverseRateByPeriod(Session, Currency.Id, DocDate);
                            break;
                        // Works like the purchase-date branch but uses the sales rate tables and
                        // DefaultSalesRate as the fallback.
                        case RateType.SalesDate:
                            var salesRate = Maint.Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                            if (salesRate <= 0) salesRate = Currency.DefaultSalesRate;
                            CurrencyRate = salesRate;
                            ReverseRate = ReverseRate = Maint.Currencies.GetSalesCurrencyReverseRateByPeriod(Session, Currency.Id, DocDate);
                            break;
                        case RateType.NONE:
                            break;
                        // Any rate type not listed above falls back to the currency's default
                        // purchase rates.
                        default:
                            CurrencyRate = Currency.DefaultPurchaseRate;
                            ReverseRate = Currency.DefaultPurchaseReverseRate;
                            break;
                    }
                }
            }

            // For a foreign currency, a changed ReverseRate always re-derives CurrencyRate. For
            // example, a ReverseRate of 4 gives a CurrencyRate of 0.25. This also overrides the
            // CurrencyRate just assigned by the switch whenever that switch changed ReverseRate.
            if (!IsLoading && !IsSaving && (Currency != null && Currency.IsForeign))
            {
                if (propertyName == nameof(ReverseRate))
                {
                    // The zero guard matters only before ReverseRate is first set, because its
                    // field starts at 0 and the setter rejects values of 0 or less.
                    if (ReverseRate != decimal.Zero)
                        CurrencyRate = decimal.One / ReverseRate;
                }
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }

        #region PROPERTIES

        // Hidden from views. A value of JournalEntryType.FAA adds the foreign account adjustment
        // status in CollectObjectStatus.
        [VisibleInListView(false), VisibleInDetailView(false)]
        public JournalEntryType JournalEntryType
        {
            get { return _JournalEntryType; }
            set { SetPropertyValue(nameof(JournalEntryType),ref _JournalEntryType, value); }
        }

        // Unique and at most 30 characters. NonCloneable means a cloned journal starts with a
        // blank code, and OnSaving then generates a new one.
        string fDocCode;
        [Indexed(Name = "UQ__Journals__9C167142076201D4", Unique = true), Size(30)]
        [RuleUniqueValue(CustomMessageTemplate = "Journal Entry '{DocCode}' already exists.")]
        [AutoDocCode(DateField = "DocDate", ProjectField = "Project", TableName = "Journals")]
        [Persistent("JournalCode"), DevExpress.ExpressApp.DC.XafDisplayName("Journal No")]
        [ModelDefault("SortOrder", "Descending"), ModelDefault("Width", "50")]
        [EditorAlias("SysaVelAutoCodeEditor"), NonCloneable, ImmediatePostData]
        [ExcelTemplateMember]
        public string DocCode
        {
            get
            {
                return fDocCode;
            }
            set
            {
                SetPropertyValue("DocCode", ref fDocCode, value);
            }
        }

        // Each change flows through OnChanged into TaxDate, the line forex posting dates and
        // possibly the exchange rates. The posting-period and cutoff-date rules validate it.
        DateTime fDocDate;
        [RuleRequiredField, Persistent("JournalDate"), DevExpress.ExpressApp.DC.XafDisplayName("Date")]
        [ModelDefault("Width", "50")]
        [RulePostingPeriod]
        [RuleCutoffDate]
        [NonCloneable, ImmediatePostData]
        [ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime DocDate
        {
            get
            {
                return fDocDate;
            }
            set
            {
                SetPropertyValue("DocDate", ref fDocDate, value);
            }
        }

        DateTime fForecastDueDate;
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "false"), SysaVelModule3Member(ModuleValue3.Leasing)]
        [NonCloneable]
        [ExcelTemplateMember]
        public DateTime ForecastDueDate
        {
            get
            {
                return fForecastDueDate;
            }
            set
            {
                SetPropertyValue("ForecastDueDate", ref fForecastDueDate, value);
            }
        }

        string fDescription;
        [Size(250), ModelDefault("Width", "400")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public String Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }

        // Editing is disabled while IsForeignDebtorOrCreditorSelected is true, so the currency
        // cannot be switched away from a foreign AR/AP line's currency.
        Currencies fCurrency;
        [DevExpress.Xpo.DisplayName("Currency")]
        [RuleRequiredField, Persistent("CurrencyId")]
        [Appearance("Currency", Enabled = false, Criteria = "IsForeignDebtorOrCreditorSelected = True")]
        [ExcelTemplateMember]
        public Currencies Currency
        {
            get { return fCurrency; }
            set
            {
                SetPropertyValue("Currency", ref fCurrency, value);

                // Choosing a local currency resets CurrencyRate to 1, except during loading so
                // that stored rates are kept. Rates for a foreign currency are left to OnChanged.
                if (!IsLoading && value != null)
                {
                    if (!value.IsForeign)
                    {
                        CurrencyRate = 1;
                    }
                }
            }
        }

        // Starts at 1. It multiplies each line's net amounts in TotalDebitLocal and
        // TotalCreditLocal, and the withholding part of NetAmountLocal in CollectGLPostingItems.
        decimal fCurrencyRate = 1;
        [RuleRequiredField]
        [Appearance("CurrencyRate", Enabled = false, Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True")]
        [ModelDefault("DisplayFormat", "N8")]
        [SysaVelModule1Member(ModuleValue.Globalization)]
        [ModelDefault("EditMask", "N8")]
        [ExcelTemplateMember(NumberFormat = "N8")]
        [VisibleInListView(false)]
        public decimal CurrencyRate
        {
            get
            {
                return fCurrencyRate;
            }
            set
            {
                // Zero or negative values are dropped silently, and the previous rate is kept.
                if (value <= 0) return;
                SetPropertyValue("CurrencyRate", ref fCurrencyRate, value);
            }
        }

        // ImmediatePostData sends each edit straight to OnChanged, which recomputes CurrencyRate
        // as its inverse. The field is shown only for foreign currencies flagged to use a reverse
        // rate.
        decimal fReverseRate;
        [ImmediatePostData]
        [VisibleInListView(false)]
        [Appearance("ReverseRate", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, Criteria = "Currency Is Null Or Currency.IsForeign = False Or (Currency.IsForeign = True And Currency.ReverseRate = False)")]
        [ModelDefault("DisplayFormat", "N8"), ModelDefault("EditMask", "N8")]
        [SysaVelModule1Member(ModuleValue.Globalization)]
        [ExcelTemplateMember(NumberFormat = "N8")]
        public decimal ReverseRate
        {
            get
            {
                return fReverseRate;
            }
            set
            {
                if (value <= 0) return;
                SetPropertyValue("ReverseRate", ref fReverseRate, value);
            }
        }

        // Not stored, so every loaded journal starts at NONE, and the rate switch in OnChanged
        // leaves rates alone until this is set.
        RateType _JournalCurrencyRateType = RateType.NONE;
        [NonPersistent]
        [Browsable(false)]
        public RateType JournalCurrencyRateType
        {
            get { return _JournalCurrencyRateType; }
            set { SetPropertyValue(nameof(JournalCurrencyRateType), ref _JournalCurrencyRateType, value); }
        }

        string _Notes;
        [VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited), EditorAlias("MemoPropertyEditor")]

        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                SetPropertyValue("Notes", ref _Notes, value);
            }
        }

        // Kept up to date by TotalDebitCalculator and read-only on screen. DoAdjustment and the
        // save rules compare it with TotalCredit.
        decimal fTotalDebit;
        [Appearance("TotalDebit", Enabled = false)]
        [CalculatedValue(typeof(TotalDebitCalculator))]
        public decimal TotalDebit
        {
            get
            {
                return fTotalDebit;
            }
            set
            {
                SetPropertyValue("TotalDebit", ref fTotalDebit, value);
            }
        }

        decimal fTotalCredit;
        [Appearance("TotalCredit", Enabled = false)]
        [CalculatedValue(typeof(TotalCreditCalculator))]
        public decimal TotalCredit
        {
            get
            {
                return fTotalCredit;
            }
            set
            {
                SetPropertyValue("TotalCredit", ref fTotalCredit, value);
            }
        }

        // Recomputed on every read by rounding each line's NetDebitForeign times CurrencyRate to 2
        // decimals, away from zero, and summing the results. With a rate of 3 and two lines of
        // 0.335, each line gives 1.005, which rounds to 1.01, so the total is 2.02. Rounding the
        // 0.67 foreign total once would give 2.01.
        [Browsable(false)]
        public decimal TotalDebitLocal
        {
            get
            {
                decimal amount;
                amount = 0;
                foreach (JournalDetail jd in Details)
                {
                    amount = amount + Math.Round(jd.NetDebitForeign * CurrencyRate, 2, MidpointRounding.AwayFromZero);
                }
                return amount;
            }
        }

        // The credit-side twin of TotalDebitLocal. OnSaving compares the two to decide whether to
        // call DoAdjustmentLocal.
        [Browsable(false)]
        public decimal TotalCreditLocal
        {
            get
            {
                decimal amount;
                amount = 0;
                foreach (JournalDetail jd in Details)
                {
                    amount = amount + Math.Round(jd.NetCreditForeign * CurrencyRate, 2, MidpointRounding.AwayFromZero);
                }
                return amount;
            }
        }

        // Feeds the auto code generator in OnSaving. Only active projects can be picked.
        Project fProject;
        [ImmediatePostData]
        [Persistent("ProjectId"), VisibleInListView(false), VisibleInDetailView(false)]
        [ExcelTemplateMember]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue("Project", ref fProject, value); }
        }


        CostCentre fCostCentre;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectCostCentre]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue("CostCentre", ref fCostCentre, value); }
        }

        // This flag and the three that follow are read-only, hidden and not cloned. Any of the
        // four locks Currency and IsCancelled through the class Appearance, and makes
        // IsCancelledAndGSTInUsed fail if the journal is cancelled.
        bool _IsBadDebtRelief;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [DevExpress.ExpressApp.DC.XafDisplayName("Bad Debt Relief")]
        public bool IsBadDebtRelief
        {
            get
            {
                return _IsBadDebtRelief;
            }
            set
            {
                SetPropertyValue("IsBadDebtRelief", ref _IsBadDebtRelief, value);
            }
        }

        bool _IsBadDebtRecovery;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Bad Debt Recovery")]
        [NonCloneable]
        public bool IsBadDebtRecovery
        {
            get
            {
                return _IsBadDebtRecovery;
            }
            set
            {
                SetPropertyValue("IsBadDebtRecovery", ref _IsBadDebtRecovery, value);
            }
        }
        bool _IsUnpaidPurchase;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Unpaid Purchase")]
        [NonCloneable]
        public bool IsUnpaidPurchase
        {
            get
            {
                return _IsUnpaidPurchase;
            }
            set
            {
                SetPropertyValue("IsUnpaidPurchase", ref _IsUnpaidPurchase, value);
            }
        }

        bool _IsPaymentForUnpaidPurchase;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Payment For Unpaid Purchase")]
        [NonCloneable]
        public bool IsPaymentForUnpaidPurchase
        {
            get
            {
                return _IsPaymentForUnpaidPurchase;
            }
            set
            {
                SetPropertyValue("IsPaymentForUnpaidPurchase", ref _IsPaymentForUnpaidPurchase, value);
            }
        }

        // When set, CollectObjectStatus adds the imported services status.
        bool _IsImportedServicePosted;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [DevExpress.ExpressApp.DC.XafDisplayName("ImportedServicePosted")]
        [ModelDefault("AllowEdit", "False"), NonCloneable]
        public bool IsImportedServicePosted
        {
            get
            {
                return _IsImportedServicePosted;
            }
            set
            {
                SetPropertyValue("IsImportedServicePosted", ref _IsImportedServicePosted, value);
            }
        }

        // This is a header-level flag only. CollectGLPostingItems copies each line's own
        // IsTaxInclusive, not this one.
        [VisibleInListView(false)]
        [DevExpress.ExpressApp.DC.XafDisplayName("Tax Inclusive")]
        [ImmediatePostData]
        [SysaVelMultipleModuleMember(ModuleValue.Tax, basedOn: ModuleValue2.MalaysiaSST)]
        [ExcelTemplateMember]
        public bool IsTaxInclusive
        {
            get
            {
                return _IsTaxInclusive;
            }
            set
            {
                SetPropertyValue("IsTaxInclusive", ref _IsTaxInclusive, value);
            }
        }

        // Marks a journal whose deletion must clear IsSSTBadDebt on the referenced invoice, debit
        // note or cash sale (see OnDeleting).
        bool _IsSSTBadDebt;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [DevExpress.ExpressApp.DC.XafDisplayName("SST BadDebt")]
        [ModelDefault("AllowEdit", "False"), NonCloneable]
        public bool IsSSTBadDebt
        {
            get
            {
                return _IsSSTBadDebt;
            }
            set
            {
                SetPropertyValue("IsSSTBadDebt", ref _IsSSTBadDebt, value);
            }
        }

        #endregion

        #region NON PROPERTIES

        // The absolute gap between the two totals. For example, a debit of 100.00 and a credit of
        // 100.01 give 0.01.
        [NonPersistent, VisibleInListView(false)]
        public decimal Different
        {
            get { return Math.Abs(TotalCredit - TotalDebit); }
        }

        #endregion

        #region Collection

        IEnumerable<ITaxableAccountDetailItem> IImportedService.DetailItems => Details;

        // Aggregated, so the lines are saved and deleted together with the journal.
        [Association("JournalDetailsReferencesJournals", typeof(JournalDetail)), Aggregated, ExcelTemplateMember]
        public XPCollection<JournalDetail> Details
        {
            get
            {
                return GetCollection<JournalDetail>(nameof(Details));
            }
        }

        // This is not an association. On first access it builds a collection of GLTransaction rows
        // whose DocumentId equals this journal's Id, and the same collection instance is reused
        // after that.
        [Aggregated, VisibleInListView(false), VisibleInDetailView(false)]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        [NonCloneable]
        public XPCollection<GLTransaction> GLTransactions
        {
            get
            {
                if (_GLTransactions == null)
                {
                    _GLTransactions = new XPCollection<GLTransaction>(Session, new BinaryOperator(nameof(GLTransaction.DocumentId), Id));
                }
                return _GLTransactions;
            }
        }
        private XPCollection<GLTransaction> _GLTransactions;

        [Aggregated, VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false), Association("BadDebtReliefReferencesJournals", typeof(BadDebtRelief))]
        [NonCloneable]
        public XPCollection<BadDebtRelief> BadDebtReliefCollection
        {
            get
            {
                return GetCollection<BadDebtRelief>();
            }
        }

        [Aggregated, VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false), Association("BadDebtRecoverReferencesJournals", typeof(BadDebtRecover))]
        [NonCloneable]
        public XPCollection<BadDebtRecover> BadDebtRecoverCollection
        {
            get
            {
                return GetCollection<BadDebtRecover>();
            }
        }

        #endregion

        // Sets DocDate to the working date, which through OnChanged also sets TaxDate. It then
        // picks the first currency with IsForeign false, and the Currency setter resets
        // CurrencyRate to 1. If no such currency exists, Currency stays null and the
        // required-field rule stops the save.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            DocDate = AppData.WorkingDate;

            Currency = Session.FindObject<Currencies>(CriteriaOperator.Parse(@"IsForeign = 0"));

            Descriptions.SetDefaultDescription(this, "Description");
        }

        // Only the relief flag counts as bad debt here. Recovery is exposed separately.
        bool IBadDebt.IsBadDebt => IsBadDebtRelief;

        // With no insertBefore, the new line is appended at Count + 1. Otherwise the later lines
        // are shifted down by one and the new line takes the position of insertBefore.
        public void InsertNew(IPosition insertBefore)
        {
            var detail = new JournalDetail(Session);
            if (insertBefore == null)
            {
                detail.Pos = Details.Count + 1;
            }
            else
            {
                var insertPos = insertBefore.Pos;
                var somethingAfter = Details.Where(o => o.Pos >= insertPos);
                foreach (var sa in somethingAfter)
                {
                    sa.Pos = sa.Pos + 1;
                }
                detail.Pos = insertPos;
            }
            Details.Add(detail);
        }

        public void Remove(IPosition row)
        {
            if (row == null) return;
            var removePos = row.Pos;
            Details.Remove((JournalDetail)row);
            var somethingAfter = Details.Where(o => o.Pos > removePos);
            foreach (var sa in somethingAfter)
            {
                sa.Pos = sa.Pos - 1;
            }
        }

        // Renumbers all lines from 1 by DebitForeign descending, then CreditForeign descending, so
        // debit lines come first, largest first, followed by credit-only lines. For example, lines
        // (debit 0, credit 50), (debit 100, credit 0) and (debit 0, credit 80) end up numbered 1
        // for 100/0, 2 for 0/80 and 3 for 0/50.
        public void ArrangeDetailsPosition()
        {
            var newRows = Details.OrderByDescending(o => o.DebitForeign).ThenByDescending(o => o.CreditForeign).ToArray();
            for (int i = 0; i < newRows.Length; i++)
            {
                newRows[i].Pos = i + 1;
            }
        }


        // The journal's own Id is the key that GLTransactions filters on and that
        // GLPostingHelper.CleanUp receives.
        Guid IGLPostingHistory.GetGLPostingDocumentId() => Id;


        // Joins the collected captions with ", ". A journal with no status returns an empty
        // string.
        string IObjectStatus.GetObjectStatus()
        {
            var states = CollectObjectStatus();
            return string.Join(", ", states);
        }

        // Overridable. The order is fixed: the FAA type first, then Cancelled, then at most one of
        // relief, recovery, unpaid purchase, unpaid-purchase payment and SST bad debt (the first
        // one set wins), then imported services.
        protected virtual List<string> CollectObjectStatus()
        {
            var states = new List<string>();

            if (JournalEntryType == JournalEntryType.FAA)
                states.Add(CaptionHelper.GetDisplayText(ObjectStatus.ForeignAccountAdjustment));

            if (IsCancelled)
                states.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));

            if (IsBadDebtRelief)
                states.Add(CaptionHelper.GetDisplayText(ObjectStatus.BadDebtRelief));
            else if (IsBadDebtRecovery)
                states.Add(CaptionHelper.GetDisplayText(ObjectStatus.BadDebtRecovered));
            else if (IsUnpaidPurchase)
                states.Add(CaptionHelper.GetDisplayText(ObjectStatus.UnpaidPurchase));
            else if (IsPaymentForUnpaidPurchase)
                states.Add(CaptionHelper.GetDisplayText(ObjectStatus.UnpaidPurchasePayment));
            else if (IsSSTBadDebt)
                states.Add(CaptionHelper.GetDisplayText(ObjectStatus.SSTBadDebt));

            if (IsImportedServicePosted)
                states.Add(CaptionHelper.GetDisplayText(ObjectStatus.ImportedServices));

            return states;
        }

        // True when at least one line's account has SACode AR or AP and a foreign currency. The
        // Currency appearance rule uses it to lock the header currency.
        [NonPersistent, Browsable(false)]
        public bool IsForeignDebtorOrCreditorSelected
        {
            get
            {
                var line = Details.Where(o => o.GLAccount != null && (o.GLAccount.SACode == SAType.AR || o.GLAccount.SACode == SAType.AP) && o.GLAccount.Currency.IsForeign).FirstOrDefault();
                return line != null;
            }
        }

        // Counts the distinct foreign currencies among the line accounts and ignores
        // local-currency accounts. Zero or one passes; two different foreign currencies fail the
        // rule.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(CustomMessageTemplate = "Current currency is {0:Currency}. Using different foreign currency in one transaction is not allowed.")]
        public bool IsSingleForeignCurrrency
        {
            get
            {
                var foreignGLAccountsCount = Details.Where(o => o.GLAccount != null && o.GLAccount.Currency != null && o.GLAccount.Currency.IsForeign).Select(o => o.GLAccount.Currency).Distinct().Count();
                return foreignGLAccountsCount <= 1;
            }
        }
        // Despite the name, the rule fails only when a cancelled journal carries one of the four
        // bad-debt or unpaid-purchase flags. It is checked as an error in the Save context.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "GST's transaction is not allowed to cancel.", ResultType = ValidationResultType.Error)]
        public bool IsCancelledAndGSTInUsed
        {
            get
            {
                var isValid = true;

                if (IsCancelled && (IsBadDebtRelief || IsBadDebtRecovery || IsPaymentForUnpaidPurchase || IsUnpaidPurchase))
                    isValid = false;

                return isValid;
            }
        }

        // True when at least one line has a TaxCode. ServiceTaxCode is not considered here.
        bool ITaxableDoc.IsTaxable()
        {
            return Details.Where(o => o.TaxCode != null).Count() > 0;
        }

        // The fixed posting identity of every journal is transaction type GL, side CR and journal
        // type "JV".
        TranxType IAccountDoc.TransactionType
        {
            get
            {
                return TranxType.GL;
            }
        }

        DRCR IAccountDoc.DRCR
        {
            get
            {
                return DRCR.CR;
            }
        }

        string IAccountDoc.JournalType
        {
            get
            {
                return "JV";
            }
        }


        // Posting sees the lines directly, and the collection hook goes to the overridable
        // CollectGLPostingItems.
        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems => Details;

        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args) => CollectGLPostingItems(args);

        // These header-level reference and amount members return null or zero, so totals and
        // accounts reach posting only through the line items.
        string IReferenceSimple.ReferenceNo => null;

        Project IAccountDoc.Project => Project;

        Department IAccountDoc.Department => null;

        // The header CostCentre is exposed only through IMasterCostCentre. This IAccountDoc member
        // always returns null.
        CostCentre IAccountDoc.CostCentre => null;

        GLAccount IAccountDoc.GLAccount => null;

        decimal IAccountDoc.TotalAmount => Decimal.Zero;

        decimal IAccountDoc.TotalAmountLocal => Decimal.Zero;

        decimal ITaxableAccountDoc.SubtotalAmount => Decimal.Zero;

        decimal ITaxableAccountDoc.SubtotalAmountLocal => Decimal.Zero;

        decimal ITaxableAccountDoc.TaxTotalAmount => Decimal.Zero;

        decimal ITaxableAccountDoc.TaxTotalAmountLocal => Decimal.Zero;

        decimal ITaxableAccountDoc.NetTotalAmount => Decimal.Zero;

        decimal ITaxableAccountDoc.NetTotalAmountLocal => Decimal.Zero;

        // Gives the base document class the same Details collection.
        protected override IList DetailsCollection => Details;


        string IUniqueKey.GetCurrentCode() => DocCode;
        // Replaces DocCode with the next code generated for the current DocDate.
        void IUniqueKey.GetNextCode() => DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate);

        // These match the Persistent table name "Journals" and the "JournalCode" column mapped for
        // DocCode.
        string IUniqueKey.TableName => "Journals";
        string IUniqueKey.DocCodeColumnName => "JournalCode";
        string IUniqueKey.DocCodePropertyName => "DocCode";


        #region Marketplace
        // Stored as a date-only column and overwritten from DocDate whenever DocDate changes.
        [DbType("date"), RuleTaxableDate]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ExcelTemplateMember, NonCloneable]
        public DateTime TaxDate
        {
            get { return _TaxDate; }
            set { SetPropertyValue(nameof(TaxDate), ref _TaxDate, value); }
        }

        // Reading this property runs DoAdjustment, which may add 0.01 to a line's tax amount
        // before the totals are compared. So the save rule can change amounts while it validates.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool isDebitCreditEqual
        {
            get
            {
                DoAdjustment();
                return TotalDebit == TotalCredit;
            }
        }


        DateTime _TaxDate;
        #endregion

        // Runs only when the owner's exact type is Journal. It clears the incoming items and
        // builds one item per line in descending Pos order, skipping lines with neither an account
        // nor a description. Amounts are signed: debit is positive and credit is negative, so a
        // line with CreditForeign 50 gives Amount -50. When both sides are non-zero, the credit
        // side wins.
        protected virtual void CollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            var items = args.PostingItems;

            if (args.Owner.GetType() == typeof(Journal))
            {
                items.Clear();

                var carryDescription = string.Empty;

                var taxableAccountDetailItems = new List<TaxableAccountDetailItem>();
                foreach (var detail in Details.OrderByDescending(o => o.Pos))
                {
                    decimal wTaxAmount;
                    wTaxAmount = 0;
                    decimal wTaxAmountLocal;
                    wTaxAmountLocal = 0;
                    // Only for country code PH, WTaxDebit is added to a debit line's net amount
                    // and WTaxCredit is subtracted from a credit line's net amount. For example,
                    // NetDebitForeign 100 with WTaxDebit 2 gives NetAmount 102, and at a
                    // CurrencyRate of 1 a local net of 102. Elsewhere both stay 0.
                    if (GlobalData.CountryCode == "PH")
                    {
                        wTaxAmount = detail.WTaxDebit;
                        wTaxAmountLocal = detail.WTaxCredit;

                    }

                    if (detail.GLAccount == null && string.IsNullOrEmpty(detail.Description))
                        continue;

                    var taxableAccountDetailItem = new TaxableAccountDetailItem(detail.Id)
                    {
                        Doc = this,
                        Description = detail != null ? ((IGLPostingDescription)detail).Description : string.Empty,
                        DetailDescription = detail != null ? ((IGLPostingDetailDescription)detail).DetailDescription : string.Empty,
                        ReferenceNo = detail.ReferenceNo,
                        Department = detail.Department,
                        CostCentre = detail.CostCentre,
                        Project = detail.Project,
                        GLAccount = detail.GLAccount,
                        TaxCode = detail.ServiceTaxCode ?? detail.TaxCode,
                        TaxRate = detail.TaxRate,
                        TaxClass = detail.TaxClass,
                        TaxClassValue = detail.TaxClassValue,
                        TaxClassValueRef = detail.TaxClassValueRef,
                        IsTaxInclusive = detail.IsTaxInclusive,
                        Amount = detail.CreditForeign == Decimal.Zero ? detail.DebitForeign : -detail.CreditForeign,
                        AmountLocal = detail.CreditLocal == Decimal.Zero ? detail.DebitLocal : -detail.CreditLocal,
                        SubAmount = detail.CreditForeign == Decimal.Zero ? detail.DebitForeign : -detail.CreditForeign,
                        SubAmountLocal = detail.CreditLocal == Decimal.Zero ? detail.DebitLocal : -detail.CreditLocal,
                        TaxAmount = detail.TaxCredit == Decimal.Zero ? detail.TaxDebit : -detail.TaxCredit,
                        TaxAmountLocal = detail.TaxCreditLocal == Decimal.Zero ? detail.TaxDebitLocal : -detail.TaxCreditLocal,
                        NetAmount = detail.NetCreditForeign == Decimal.Zero ? detail.NetDebitForeign + wTaxAmount : -detail.NetCreditForeign - wTaxAmountLocal,
                        NetAmountLocal = detail.NetCreditLocal == Decimal.Zero ? detail.NetDebitLocal + wTaxAmount * detail.Journal.CurrencyRate : -detail.NetCreditLocal - wTaxAmountLocal * detail.Journal.CurrencyRate,
                        TaxExclusiveAmount = detail.TaxExclusiveCredit == Decimal.Zero ? detail.TaxExclusiveDebit : -detail.TaxExclusiveCredit,
                        TaxExclusiveAmountLocal = detail.TaxExclusiveCreditLocal == Decimal.Zero ? detail.TaxExclusiveDebitLocal : -detail.TaxExclusiveCreditLocal,
                        SgstAmount = detail.SgstDebit - detail.SgstCredit,
                        CgstAmount = detail.CgstDebit - detail.CgstCredit,
                        IgstAmount = detail.IgstDebit - detail.IgstCredit,
                        SgstAmountLocal = detail.SgstDebitLocal - detail.SgstCreditLocal,
                        CgstAmountLocal = detail.CgstDebitLocal - detail.CgstCreditLocal,
                        IgstAmountLocal = detail.IgstDebitLocal - detail.IgstCreditLocal,
                        GroupPosting = false
                    };

                    taxableAccountDetailItems.Add(taxableAccountDetailItem);
                }

                // Lines without an account pass their description on to the next line with an
                // account, which is the one above them because the list runs in descending Pos.
                // With Pos 1 "Rent" on an account, Pos 2 "March" and Pos 3 "Unit A" without
                // accounts, the result is "Rent, March, Unit A". Description-only items are still
                // added to the output.
                foreach (var taxableAccountDetailItem in taxableAccountDetailItems)
                {
                    if (taxableAccountDetailItem.GLAccount == null)
                    {
                        carryDescription = carryDescription.Insert(0, ", " + taxableAccountDetailItem.Description);
                    }
                    else
                    {
                        taxableAccountDetailItem.Description += carryDescription;
                        carryDescription = string.Empty;
                    }

                    items.Add(taxableAccountDetailItem);
                }
            }
        }

        // Acts only on a gap of exactly 0.01; any other gap is left unchanged. If debit exceeds
        // credit (for example 100.01 against 100.00), 0.01 is added to TaxCredit on the last line
        // in collection order with CreditForeign above 0. Otherwise 0.01 is added to TaxDebit on
        // the last debit line. The line is then recalculated with the adjusted field excluded, and
        // so is the header.
        public void DoAdjustment()
        {
            var difference = TotalDebit - TotalCredit;
            if (Math.Abs(difference) == 0.01m)
            {
                if (difference > 0)
                {
                    Details.Where(o => o.CreditForeign > 0).LastOrDefault().TaxCredit += difference;
                    RecalculateAmountsByAdjustment(Details.Where(o => o.CreditForeign > 0).LastOrDefault(), "TaxCredit");
                }
                else
                {
                    Details.Where(o => o.DebitForeign > 0).LastOrDefault().TaxDebit -= difference;
                    RecalculateAmountsByAdjustment(Details.Where(o => o.DebitForeign > 0).LastOrDefault(), "TaxDebit");
                }

                RecalculateAmountsByAdjustment(this, "");
            }
        }

        // Amounts are not changed here. The one-cent gap is recorded as -0.01 in
        // LocalOneCentsDiff, on the last line with DebitLocal above 0 when debit is larger, or on
        // the last line with CreditLocal above 0 when credit is larger.
        public void DoAdjustmentLocal()
        {
            var difference = TotalDebitLocal - TotalCreditLocal;
            if (Math.Abs(difference) == 0.01m)
            {
                if (difference > 0)
                {
                    var debitLine = Details.Where(o => o.DebitLocal > 0).LastOrDefault();
                    debitLine.LocalOneCentsDiff = -difference;
                }
                else
                {
                    var creditLine = Details.Where(o => o.CreditLocal > 0).LastOrDefault();
                    creditLine.LocalOneCentsDiff = difference;
                }
            }
        }

        // Runs every calculator registered for the object's exact type, except those whose member
        // name appears in the comma-separated excludedProperties. Names are matched without
        // trimming, so "TaxCredit" must be written exactly. An empty string excludes nothing, and
        // a null target does nothing. Excluding the adjusted field stops its calculator from
        // overwriting the 0.01 change.
        private void RecalculateAmountsByAdjustment(IXPSimpleObject targetObject, string excludedProperties = "")
        {
            if (targetObject == null) return;

            var calculators = new List<IEvaluateExpression>();
            var typeInfo = XafTypesInfo.Instance.FindTypeInfo(targetObject.GetType());
            calculators.AddRange(EvaluateExpressionHelper.CollectCalculators(typeInfo));

            foreach (var calculator in calculators)
            {
                if (targetObject.GetType() == calculator.TypeInfo.Type)
                {
                    if (!excludedProperties.Split(',').Contains(calculator.MemberInfo.Name))
                        calculator.Update(targetObject);
                }
            }
        }

        Project IMasterProject.Project => Project;

        // Both master interfaces get an array copy of the lines taken at the moment of the call.
        IList<IDetailProject> IMasterProject.Details => Details.ToArray();

        CostCentre IMasterCostCentre.CostCentre => CostCentre;

        IList<IDetailCostCentre> IMasterCostCentre.Details => Details.ToArray();

        // The header reports no one-cent difference. DoAdjustmentLocal records it on a line's
        // LocalOneCentsDiff instead.
        decimal IAccountDoc.TotalLocalOneCentsDiff => Decimal.Zero;

        // A hidden flag tagged for country PH.
        [VisibleInListView(false), VisibleInDetailView(false)]
        [DevExpress.Xpo.DisplayName("e-Sales")]
        [Sys.Attributes.Country("PH")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool IsESales
        {
            get { return _IsESales; }
            set { SetPropertyValue(nameof(IsESales), ref _IsESales, value); }
        }
        bool _IsESales;
    }
}
