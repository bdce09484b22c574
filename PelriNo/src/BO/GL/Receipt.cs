/*
 * Models a receipt voucher: a header with a bank account, a customer and currency, amount details,
 * optional multi-payment lines, and an attached bank-charges object. Construction fills defaults
 * from settings and working data. OnChanged then cascades edits: a date change moves the tax date
 * and rates, a customer change moves the payer name, currency and agent, and a bank account change
 * moves currency, charges and numbering. OnSaving numbers the document, builds per-line GL
 * description text and posts to the GL. OnDeleting removes matched AR rows and GL postings before
 * the base delete. Explicit interface members expose the same fields to posting, tax, bank-charge,
 * bank-recon and multi-payment helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Common;
using PelriNo.Calculators;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Helpers;
using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.AR;
using PelriNo.BO.Others;
using PelriNo.BO.WTax;
using PelriNo.ValidationRules;
using PelriNo.BO.MultiPayment;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GL {
    // The save rule applies only when UseMultiPayment is on. It requires the multi-payment amounts
    // to sum exactly to DueAmount, so lines of 60 and 40 fit a due amount of 100. The appearance
    // rules work as a pair: multi-payment mode locks the header bank account and hides the
    // bank-charges fields. Single-payment mode locks the MultiPayments list instead.
    [SysaVelStarterPackModule]
    [SysaVelFreeModule]
    [DefaultProperty("DocCode")]
    [SysaVelModule(ModuleValue.Starter)]
    [VisibleInReports(true)]
    [JournalType("RV")]
    [DefaultClassOptions]
    [NavigationItem("GL")]
    [FriendlyKeyProperty("DocCode")]
    [System.ComponentModel.DisplayName("Receipt Vouchers")]
    [ImageName("BO_Receipt")]
    [ModelDefault("IsCloneable", "True")]
    [RuleCriteria("Receipt.MultiPayments_CompareDueAmount", DefaultContexts.Save,
    "MultiPayments.Sum(Amount) = DueAmount",
    "Due amount does not equal to the received amount from multi-payments.",
    TargetCriteria = "UseMultiPayment = True",
    TargetContextIDs = "Save"
    )]
    [Persistent("Receipts")]
    [ListViewFilter("All records", "")]
    [ListViewFilter("Cancelled", "[IsCancelled] = True")]
    [ListViewFilter("Today", "[DocDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[DocDate] >= LocalDateTimeThisWeek() AND [DocDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[DocDate] >= LocalDateTimeThisMonth() AND [DocDate] < LocalDateTimeNextMonth()")]
    [Appearance("UseMultiPayment_True", Enabled = false, Criteria = "UseMultiPayment = True", TargetItems = "GLAccount")]
    [Appearance("UseMultiPayment_True_Hide", Visibility = ViewItemVisibility.Hide, Criteria = "UseMultiPayment = True", TargetItems = "BankChargesAmount;BankCharges;BankChargesAccount")]
    [Appearance("UseMultiPayment_False", Enabled = false, Criteria = "UseMultiPayment = False", TargetItems = "MultiPayments")]
    [OnlineVideo(typeof(Receipt))]
    [UserDefaultValue("GLAccount", "DepositTo")]
    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("SalesPerson", "SalesPerson")]
    [RuleModifyAfterBankRecon]
    public class Receipt : DocBaseObject, IGLPosting, IGLPostingDetailDescription, ITaxableAccountDoc, IBouncedCheque, IUserDefineField, IMultiCurrency, IGLPostingHistory,
        ITaxInclusive, ISupportBankCharges, ISupportProject, ISupportCostCentre, IPostDatedCheque, ICashRounding,
        ITaxDate, ISupportPaymentReceiptInfo, ITaxableDoc, IMasterProject, IMasterCostCentre, IPostDescription, ISupportWTax, IMasterPaymentReceiptInfo,
        ISupportGroupFooter, ISupportBankReconAR, ISupportBankRecon, IUniqueKey, ISupportProjectHeader, ISupportBatchEmail, ISupportMultiPayment, IPaymentMethod, ISupportWVat {
        // Backs IsRounding. A change to it re-raises the due and tax-exclusive totals in
        // OnChanged.
        bool _IsRounding;
        decimal _RoundingAdjustment, _RoundingAdjustmentLocal;
        // Starts as the default rounding-adjustment interface account assigned in
        // AfterConstruction.
        GLAccount _RoundingAdjustmentAccount;
        // The charges object owned by this receipt. It is created in AfterConstruction or lazily
        // by EnsureBankCharges, and deleted in OnDeleting.
        BankCharges _BankCharges;
        decimal _NetTotalAmountLocal, _NetTotalAmount, _TaxTotalAmountLocal, _TaxTotalAmount, _SubtotalAmountLocal, _SubtotalAmount;
        private Debtors fDebtor;
        PaymentMethodMaintenance fPaymentMethodMaintenance;
        // Cached answer for IsPaymentMethodRequired. Once set true by the getter, it stays true
        // for this instance.
        bool _paymentRequired = false;
        // Filled only through SetTotalMultiplePaymentAmount. Both start at zero.
        decimal _TotalCashAmount = decimal.Zero, _TotalChequeAmount = decimal.Zero;
        private DateTime fDocDate, _TaxDate;
        private string fDocCode;
        private GLAccount fGLAccount;
        private string fReferenceNo;
        // Mirror of the last value given to BankChargesAmount. The getter reads the charges object
        // instead of this field.
        decimal _BankChargesAmount;
        private Project fProject;
        private Currencies fCurrency;
        private decimal fCurrencyRate, fReverseRate;
        private PaymentReceiptInfo fPaymentReceiptInfo;
        private string fDebtorName, fDescription, fNotes, fRef1, fRef2, fRef3, fRef4, fRef5, fRemark1, fRemark2, fRemark3, fRemark4, fRemark5;
        // Filled by the calculated-value machinery through the TotalAmount and TotalAmountLocal
        // setters.
        private decimal fTotalAmount = decimal.Zero, fTotalAmountLocal = decimal.Zero;
        private decimal _TaxableTotalAmount, _TaxableTotalAmountLocal, _WTaxTotalAmount, _WTaxTotalAmountLocal, _WVatTotalAmount, _WVatTotalAmountLocal;
        private bool fIsPostDatedCheque = false;
        private DateTime fChequeDate, fChequePreparedDate, fChequeReceivedDate;
        private bool fIsBouncedCheque = false;
        private DateTime fBouncedChequeDate;
        SalesPersons fSalesPerson;
        Department fDepartment;
        private CostCentre fCostCentre;
        bool _isTaxInclusive = false;
        // Backs IsDebtorRequired, which gates the required rule on Debtor. Only a subclass can
        // change it, through the protected setter.
        bool _DebtorRequired = false;
        bool _IsDepositDoc;
        bool _PostGLDescription;
        // Lazily built by the MatchedDetails getter and reused for the life of this instance.
        private XPCollection<ARMatchedData> _MatchedDetails;
        // Switches between a single header bank account and a list of payment lines, and drives
        // the class appearance rules.
        private bool fUseMultiPayment;

        // Assignments here go through the property setters, so the setter rules apply. For
        // example, the Currency setter's local-currency fallback applies, and the OnChanged
        // cascades can adjust related fields.
        public override void AfterConstruction() {
            base.AfterConstruction();
            // A fresh Id is assigned here. Matching, GL cleanup and bank recon all look rows up by
            // this Id.
            Id = Guid.NewGuid();
            // The document date and the cheque received date both start at the working date.
            // TaxDate is set on the next line as well.
            DocDate = ChequeReceivedDate = AppData.WorkingDate;
            TaxDate = AppData.WorkingDate;
            // Currency is set before GLAccount. With no customer, the GLAccount change that
            // follows can replace it with the bank account's currency.
            Currency = Currencies.GetLocalCurrency(Session);
            GLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankAccount, Session);
            // The description key is built from the mapped table name. With
            // Persistent("Receipts"), the key is "Receipts.Description".
            Description = Descriptions.GetDefaultDescription(Session, ClassInfo.TableName + ".Description");
            // The default rounding-adjustment account is used when IsRounding is switched on.
            RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session);
            // Every new receipt starts with a charges object, so the charges setters usually find
            // it present.
            BankCharges = new BankCharges(Session, this);
            // Leaves the non-persistent flag off, so a normal save of this instance posts to the
            // GL.
            TransferredDeposit = false;
            PaymentReceiptInfo = PaymentReceiptInfo.GetDefaultPaymentInfo(Session);
            // The payer name starts from the default payment info when one exists.
            if (PaymentReceiptInfo != null)
                DebtorName = PaymentReceiptInfo.Description;
            // Decides the initial PostGLDescription from system settings. The rules are explained
            // on the method.
            GetPostDescToGLOption();
        }

        protected override void OnSaving() {
            // Numbering and posting run only for the root object being saved and not deleted.
            // Nested or deleted saves fall straight through to base.OnSaving.
            if (!Session.IsObjectMarkedDeleted(this) && this.IsRoot()) {
                // A code set earlier, by the user or by the bank's own OR format, is kept. A new
                // one is generated only when the field is empty.
                if (string.IsNullOrEmpty(DocCode)) {
                    // Uses the standard table numbering for the document date and project. The
                    // bank-specific OR format is applied earlier, in UpdateDocCodeByGLAccount.
                    DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
                }
                // With no details, no description holder is rebuilt and existing holders stay as
                // they were.
                if (Details.Count > 0) {
                    string detailDesc = string.Empty;
                    // Details are walked from the highest Pos down. Lines without a GL account are
                    // prefixed onto a running text, and each line with a GL account takes that
                    // text after its own description. Example: Pos 1 "Fees" (GL), Pos 2 "Jan" (no
                    // GL), Pos 3 "Feb" (no GL) gives Pos 1 the holder "Fees, Jan, Feb". Lines with
                    // a null description are skipped entirely. Text from non-GL lines sitting
                    // above the lowest GL line is never assigned.
                    foreach (ReceiptDetail detail in Details.OrderByDescending(o => o.Pos)) {
                        if (detail.Description == null)
                            continue;
                        else if (detail.GLAccount == null)
                            detailDesc = detailDesc.Insert(0, ", " + detail.Description);
                        else {
                            detailDesc = detailDesc.Insert(0, detail.Description);
                            detail.DetailDescriptionHolder = detailDesc;
                            detailDesc = string.Empty;
                        }
                    }
                }

                // A receipt flagged as a transferred deposit is not posted to the GL on this save.
                // The flag is non-persistent, so it only affects the instance that set it.
                if (!this.TransferredDeposit) {
                    // The default is one debit entry per payment, used whenever multi-payment is
                    // off or has a single line.
                    var separateDebit = true;
                    // With more than one multi-payment line, the "MultiPaymentMultiGLPosting"
                    // setting decides whether the debit side is posted as one entry or split. When
                    // the setting is missing it defaults to false, so the debit stays separate.
                    if (UseMultiPayment && MultiPayments.Count > 1)
                        separateDebit = !SystemData.GetSystemData(this.Session, "MultiPaymentMultiGLPosting", false);
                    // Posting happens before base.OnSaving, so the GL entries belong to the same
                    // save as the receipt.
                    GLPostingHelper.PostDocToGL(this.Session, this, separateDebit);
                }
            }
            // Runs for every save, including nested and deleted ones.
            base.OnSaving();
        }

        // Cleanup is keyed on Id, which is the same value AfterConstruction assigned and the
        // matching rows store as PaymentId.
        protected override void OnDeleting() {
            // Matched AR rows and GL postings are removed before the base delete, so no rows keep
            // pointing at this receipt's Id.
            XPCollection<ARMatchedData> arMatchedDatas = new XPCollection<ARMatchedData>(this.Session, new BinaryOperator("PaymentId", Id));
            // Deletes every AR matching row whose PaymentId is this receipt's Id, in the same
            // session as the receipt delete.
            this.Session.Delete(arMatchedDatas);
            // Removes GL postings recorded under this Id, so a deleted receipt leaves no journal
            // entries behind.
            GLPostingHelper.CleanUp(Session, Id);
            // The charges object is deleted explicitly and its reference cleared.
            if (_BankCharges != null) {
                _BankCharges.Delete();
                _BankCharges = null;
            }
            // The base delete runs last, after the dependent rows are gone.
            base.OnDeleting();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            // Cascades are skipped while XPO loads or saves the object, so stored values are not
            // rewritten by derived-field logic.
            if (!IsLoading && !IsSaving) {
                // Computed once per change. Several branches below act only on unsaved receipts.
                bool isNew = Session.IsNewObject(this);
                if (propertyName == "DocDate") {
                    // TaxDate follows every DocDate change. A separately edited TaxDate is lost
                    // when DocDate is edited again.
                    TaxDate = DocDate;
                    if (isNew) {
                        // Rates are refreshed from the period table only for new receipts in a
                        // foreign currency with a real date. A non-positive lookup leaves the
                        // current rate in place.
                        if (Currency != null && Currency.IsForeign && DocDate != DateTime.MinValue) {
                            // The period rate is looked up for the receipt's currency on the new
                            // DocDate.
                            decimal currencyRate = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                            if (currencyRate > decimal.Zero)
                                CurrencyRate = currencyRate;
                            // A reverse lookup of zero or less is dropped by the ReverseRate
                            // setter. A positive value that differs from the current one fires the
                            // ReverseRate branch below, which then sets CurrencyRate to its
                            // reciprocal. A reverse rate of 5 gives 0.2.
                            ReverseRate = Currencies.GetSalesCurrencyReverseRateByPeriod(Session, Currency.Id, DocDate);
                        }

                        // Refreshes a bank-specific OR code so that it is generated against the
                        // new date.
                        if (GLAccount != null) {
                            UpdateDocCodeByGLAccount(BankSetting);
                        }
                    }

                    // For saved receipts, the first DocDate before any edit is captured once and
                    // never overwritten by later changes.
                    if (!IsNew && DefaultTransactionDate == DateTime.MinValue)
                        DefaultTransactionDate = (DateTime) oldValue;
                } else if (propertyName == "Debtor") {
                    // Removing the customer resets the fields taken from it. The early return
                    // skips copying from a null Debtor.
                    if (Debtor == null) {
                        // Goes through the ReceivedFrom setter, which clears DebtorName too.
                        ReceivedFrom = null;
                        // The Currency setter turns null into the first local currency. The
                        // Currency branch then reloads the rate for it.
                        Currency = null;
                        SalesPerson = null;
                        if (BankCharges != null) {
                            // The charges object is kept on the receipt's currency and rate after
                            // the reset.
                            BankCharges.Currency = Currency;
                            BankCharges.CurrencyRate = CurrencyRate;
                        }
                        // Stops here so the copy step below never dereferences a null Debtor.
                        return;
                    }

                    // Only the first replaced customer is remembered. The bank recon check
                    // compares against it to detect a customer change after reconciliation.
                    if (DefaultDebtor == null)
                        DefaultDebtor = (Debtors) oldValue;
                    // Overwrites any payer name taken earlier from PaymentReceiptInfo.
                    ReceivedFrom = Debtor.CompanyName;
                    // This assignment fires the Currency branch first, so CurrencyRate has already
                    // been refreshed when the charges copy it below.
                    Currency = Debtor.Currency;
                    // The agent always follows the customer, so a customer without an agent clears
                    // the field.
                    SalesPerson = Debtor.SalesPerson;
                    if (BankCharges != null) {
                        // Bank charges follow the receipt's currency and rate so they post in the
                        // same currency.
                        BankCharges.Currency = Currency;
                        BankCharges.CurrencyRate = CurrencyRate;
                    }
                } else if (propertyName == "Currency") {
                    if (Currency != null) {
                        // Lookup uses the current DocDate. A currency change alone never moves the
                        // date.
                        decimal currencyRate = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                        // No period rate for the date falls back to the currency's default sales
                        // rate.
                        if (currencyRate <= decimal.Zero)
                            CurrencyRate = Currency.DefaultSalesRate;
                        else
                            CurrencyRate = currencyRate;
                        // As in the DocDate branch, a positive reverse rate that differs from the
                        // current one fires the ReverseRate branch, which recomputes CurrencyRate.
                        ReverseRate = Currencies.GetSalesCurrencyReverseRateByPeriod(Session, Currency.Id, DocDate);
                    }
                } else if (propertyName == "GLAccount") {
                    // The bank account's currency is applied only when no customer is set.
                    // Otherwise the customer's currency wins.
                    if (Debtor == null) {
                        // A bank account with no currency passes null, and the Currency setter
                        // turns that into a local currency.
                        if (GLAccount != null)
                            Currency = GLAccount.Currency;
                    }

                    // Bank-specific charges account, charges amount and numbering apply only to
                    // new receipts that have a bank setting for the chosen account.
                    if (isNew && BankSetting != null) {
                        // A charges account configured for this bank wins. Otherwise the default
                        // bank-charges interface account is used.
                        if (BankSetting.BankChargesAccount != null)
                            BankChargesAccount = BankSetting.BankChargesAccount;
                        else
                            BankChargesAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, Session);

                        // With no charge text configured, the current charge amount is left
                        // unchanged.
                        if (!string.IsNullOrEmpty(BankSetting.BankCharges))
                            GetBankChargesAmount();
                        // Switching to a bank with its own OR format replaces DocCode with that
                        // format's next code.
                        UpdateDocCodeByGLAccount(BankSetting);
                    }
                } else if (propertyName == "ReceiptInfo") {
                    if (this.PaymentReceiptInfo != null)
                        DebtorName = this.PaymentReceiptInfo.Description;
                } else if (propertyName == "CurrencyRate") {
                    // The charges rate is synced only while the charges use the same currency as
                    // the receipt.
                    if (this.BankCharges != null && this.BankCharges.Currency != null) {
                        // Charges in a different currency keep their own rate.
                        if (this.BankCharges.Currency == Currency)
                            this.BankCharges.CurrencyRate = CurrencyRate;
                    }
                } else if (propertyName == "ReverseRate") {
                    // Keeps the two rates consistent: a reverse rate of 4 gives a CurrencyRate of
                    // 0.25. The ReverseRate setter rejects values at or below zero, so a zero
                    // divisor is never stored.
                    if (ReverseRate != decimal.Zero)
                        CurrencyRate = decimal.One / ReverseRate;
                } else if (propertyName == "NetTotalAmount") {
                    // Bank charges are recalculated from the new net total only on unsaved
                    // receipts. Saved receipts keep their stored charge.
                    if (isNew)
                        GetBankChargesAmount();
                } else if (propertyName == "NetTotalAmount" || propertyName == "NetTotalAmountLocal" || propertyName == "IsRounding") {
                    // Reached for NetTotalAmountLocal and IsRounding changes, because a
                    // NetTotalAmount change is taken by the branch above. It notifies the derived
                    // totals so that bound editors refresh.
                    this.RaisePropertyChangedEvent("DueAmount");
                    this.RaisePropertyChangedEvent("DueAmountLocal");
                    this.RaisePropertyChangedEvent("TaxExclusiveTotalAmount");
                    this.RaisePropertyChangedEvent("TaxExclusiveTotalAmountLocal");
                }
            }
        }

        // A BankCharges setting ending in "%" is treated as a percentage of NetTotalAmount. Any
        // other text is parsed as a fixed amount, and decimal.Parse throws on non-numeric text. A
        // missing setting gives zero.
        private void GetBankChargesAmount() {
            // Reads the bank settings for the current header account. BankSetting runs a query on
            // each access.
            if (BankSetting != null && !string.IsNullOrEmpty(BankSetting.BankCharges)) {
                // Example of a fixed amount: a setting of "12.50" gives a charge of 12.50,
                // whatever the net total is.
                if (BankSetting.BankCharges.EndsWith("%"))
                    BankChargesAmount = DiscountHelper.GetDiscountAmount(NetTotalAmount, BankSetting.BankCharges, DiscountMethod.ByValueAndPercentage);
                else
                    BankChargesAmount = decimal.Parse(BankSetting.BankCharges);
            } else
                BankChargesAmount = decimal.Zero;
            // Raised explicitly as well, after either branch, including the zero case.
            RaisePropertyChangedEvent("BankChargesAmount");
        }

        // When "PostRVDescToGL" is unset or set to LastSaving, the last saved choice stored under
        // "PostRVDescLastSave" is reused. Otherwise the fixed strategy decides. Anything other
        // than PostToGL means false.
        private void GetPostDescToGLOption() {
            // The setting is read as a string, so it is compared against the enum member names.
            var postDescToGLStrategy = SystemData.GetSystemData<string>(Session, "PostRVDescToGL", null);
            if (postDescToGLStrategy == null || postDescToGLStrategy == PostDescToGLStrategy.LastSaving.ToString()) {
                // The last saved choice is stored as a SystemData row keyed "PostRVDescLastSave".
                // Without that row, the option defaults to false.
                var systemData = Session.FindObject<SystemData>(new BinaryOperator("SystemDataCode", "PostRVDescLastSave"));
                if (systemData != null && systemData.SystemDataValue == PostDescToGLStrategy.PostToGL.ToString())
                    this.PostGLDescription = true;
                else
                    this.PostGLDescription = false;
            } else {
                // Any value other than PostToGL, including unknown text, gives false.
                if (postDescToGLStrategy == PostDescToGLStrategy.PostToGL.ToString())
                    this.PostGLDescription = true;
                else
                    this.PostGLDescription = false;
            }
        }

        // Does nothing when the bank setting is null or the bank has no own OR format. In those
        // cases DocCode stays as it is and OnSaving numbers it later if it is still empty.
        private void UpdateDocCodeByGLAccount(BankAccountSettings bankSetting) {
            if (bankSetting != null) {
                // A bank with its own OR format overwrites DocCode with that format's next code,
                // even if a code was already present.
                if (bankSetting.UseOwnOR && bankSetting.FormatORId.HasValue) {
                    // The OR format is looked up by the id stored on the bank setting. A missing
                    // transaction code leaves DocCode unchanged.
                    TransactionCodes transactionCode = Session.Query<TransactionCodes>().FirstOrDefault(o => o.Id == bankSetting.FormatORId);
                    if (transactionCode != null)
                        DocCode = AutoCodeGenerator.GenerateNextDocCode(transactionCode, this.DocDate, Project?.ProjectCode, null);
                }
            }
        }

        // Returns an empty list when the receipt is neither cancelled, bounced nor post-dated.
        protected override List<string> GetObjectStatusValues() {
            List<string> statuses = new List<string>();
            // Several statuses can show at once, for example cancelled and bounced.
            if (IsCancelled)
                statuses.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            if (IsBouncedCheque)
                statuses.Add(CaptionHelper.GetDisplayText(ObjectStatus.BouncedCheque));
            if (IsPostDatedCheque)
                statuses.Add(CaptionHelper.GetDisplayText(ObjectStatus.PDCheque));
            return statuses;
        }

        // Names the header and detail tables that hold this document's rows.
        public TableType[] TableTypes() {
            return new TableType[] {
                TableType.Receipts,
                TableType.ReceiptDetails
            };
        }

        // The posting history is keyed by the same Id used for GL cleanup and matching.
        Guid IGLPostingHistory.GetGLPostingDocumentId() {
            return Id;
        }

        // Written only inside OnChanged. MinValue means no original DocDate has been captured yet.
        [NonPersistent]
        [Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        // Null means no customer replacement has been seen in this instance. While null, the bank
        // recon check skips its customer comparison.
        [NonPersistent]
        [Browsable(false)]
        public Debtors DefaultDebtor { get; set; } = null;

        // Used by XPO to materialise and create instances. Defaults are applied in
        // AfterConstruction, not here.
        public Receipt(Session session)
            : base(session) {
        }

        // The lookup offers only active or suspended customers that are not group companies. The
        // field is required only when IsDebtorRequired, and it is locked once IsDebtorMatched.
        [DataSourceCriteria("([StatusValue] = 'ACTIVE' or [StatusValue] = 'SUSPENDED') And ISNULL(IsGroupCompany, False) = False")]
        [ImmediatePostData, Persistent("DebtorId"), RuleRequiredField(TargetCriteria = "IsDebtorRequired = true")]
        [DisplayName("Customer")]
        [VisibleInListView(false)]
        [LookupEditorMode(LookupEditorMode.Search)]
        [Appearance("Debtor", Enabled = false, Criteria = "IsDebtorMatched")]
        [ExcelTemplateMember]
        public Debtors Debtor {
            get {
                return fDebtor;
            }
            set {
                SetPropertyValue(nameof(Debtor), ref fDebtor, value);
            }
        }

        // Required only when the compulsory setting is on and the receipt is not in multi-payment
        // mode. In multi-payment mode each payment line carries its own method.
        [DataSourceCriteria("IsActive = True")]
        [XafDisplayName("Payment Method")]
        [Persistent("PaymentMethodMaintenanceId")]
        [RuleRequiredField(TargetCriteria = "IsPaymentMethodRequired = true And UseMultiPayment = false")]
        [ImmediatePostData]
        public PaymentMethodMaintenance PaymentMethodMaintenance {
            get {
                return fPaymentMethodMaintenance;
            }
            set {
                SetPropertyValue(nameof(PaymentMethodMaintenance), ref fPaymentMethodMaintenance, value);
            }
        }

        // Gates the required rule on PaymentMethodMaintenance.
        [NonPersistent]
        [Browsable(false)]
        public bool IsPaymentMethodRequired {
            get {
                // Once the compulsory setting has been read as true, the cached flag stays true
                // for this instance. Invalidated objects skip the settings lookup.
                if (!((IXPInvalidateableObject)this).IsInvalidated) {
                    // A missing "CompulsorySelectPaymentMethod" setting reads as false, so the
                    // cached flag decides.
                    bool required = SystemData.GetSystemData(Session, "CompulsorySelectPaymentMethod", false);
                    if (required) {
                        return _paymentRequired = true;
                    }
                }
                return _paymentRequired;
            }
            protected set {
                _paymentRequired = value;
            }
        }

        // Read-only in the UI. It is filled through SetTotalMultiplePaymentAmount.
        [VisibleInListView(false)]
        [XafDisplayName("Total Cash Amount")]
        [ModelDefault("AllowEdit", "False")]
        public decimal TotalCashAmount {
            get {
                return _TotalCashAmount;
            }
            set {
                SetPropertyValue(nameof(TotalCashAmount), ref _TotalCashAmount, value);
            }
        }

        [VisibleInListView(false)]
        [XafDisplayName("Total Cheque Amount")]
        [ModelDefault("AllowEdit", "False")]
        public decimal TotalChequeAmount {
            get {
                return _TotalChequeAmount;
            }
            set {
                SetPropertyValue(nameof(TotalChequeAmount), ref _TotalChequeAmount, value);
            }
        }

        // Writes both totals through their setters, so each raises its own change.
        public void SetTotalMultiplePaymentAmount(decimal TotalCash, decimal TotalCheque) {
            TotalCashAmount = TotalCash;
            TotalChequeAmount = TotalCheque;
        }

        // Returns the stored totals. The out parameter names shadow the properties, so this.
        // selects the properties.
        public void GetTotalMultiplePaymentAmount(out decimal TotalCashAmount, out decimal TotalChequeAmount) {
            TotalCashAmount = this.TotalCashAmount;
            TotalChequeAmount = this.TotalChequeAmount;
        }

        // Drives the compulsory agent and cost-centre rules, which target only ARReceipt
        // instances.
        [NonPersistent]
        [Browsable(false)]
        public virtual bool IsARReceipt
        {
            get {
                return this is ARReceipt;
            }
        }

        // Reads MatchedDetails, so the first call runs its query.
        [NonPersistent, Browsable(false)]
        public bool IsDebtorMatched {
            // Any matched AR row locks the customer field through the Debtor appearance rule.
            get { return MatchedDetails.Count > 0; }
        }

        // Changing the date fires the OnChanged cascade: TaxDate, rates and bank OR numbering on
        // new receipts.
        [RuleCutoffDate]
        [RulePostingPeriod]
        [RuleRequiredField]
        [ImmediatePostData]
        [Persistent("ReceiptDate"), NonCloneable, EditorAlias("DocDatePropertyEditor")]
        [ExcelTemplateMember]
        public DateTime DocDate {
            get {
                return fDocDate;
            }
            set {
                SetPropertyValue("DocDate", ref fDocDate, value);
            }
        }

        // Stored as a date-only column. OnChanged keeps it equal to DocDate on every DocDate edit.
        [DbType("date")]
        [RuleTaxableDate, RulePostingPeriod, VisibleInListView(false), VisibleInDetailView(false), NonCloneable]
        [ExcelTemplateMember]
        public DateTime TaxDate {
            get {
                return _TaxDate;
            }
            set {
                SetPropertyValue("TaxDate", ref _TaxDate, value);
            }
        }

        // Stored in the ReceiptCode column with a unique index and a limit of 30 characters. The
        // value rule rejects duplicates before the database does.
        [ImmediatePostData]
        [RuleUniqueValue(CustomMessageTemplate = "Receipt '{DocCode}' already exists.")]
        [AutoDocCode(TableName = "Receipts", DateField = "DocDate", ProjectField = "Project")]
        [Indexed(Name = "UQ__Receipts__1AB76D000FF747D5", Unique = true), Size(30), Persistent("ReceiptCode"), EditorAlias("SysaVelAutoCodeEditor"), NonCloneable]
        [ExcelTemplateMember]
        public string DocCode {
            get {
                return fDocCode;
            }
            set {
                SetPropertyValue(nameof(DocCode), ref fDocCode, value);
            }
        }

        // Required unless IsBankAccountRequired is false. The lookup is limited to active non-sub
        // accounts of the listed special-account kinds.
        [Persistent("GLAccountId")]
        [RuleRequiredField(TargetCriteria = "IsBankAccountRequired = True")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [ModelDefault("LookupProperty", "Description")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public GLAccount GLAccount {
            get {
                return fGLAccount;
            }
            set {
                SetPropertyValue("GLAccount", ref fGLAccount, value);
            }
        }

        // Display-only text for the deposit account.
        [NonPersistent]
        [DisplayName("Deposit To")]
        public string CustomDepositTo {
            get {
                // Multi-payment AR receipts show their distinct deposit accounts joined by commas.
                // All other receipts show the header bank account.
                if (MultiPayments.Count > 0 && UseMultiPayment && this is ARReceipt) {
                    string toReturn = "";
                            // Distinct keeps first-seen order. Lines to A, A and B give "A, B".
                            IEnumerable<string> se = MultiPayments.Select(o => o.DepositTo.Description).Distinct();
                            string joinedtoReturn = string.Join(", ", se);
                    toReturn = joinedtoReturn;
                    return toReturn;
                } else
                    return GLAccount?.Description;
            }
        }


        // Gives an empty string instead of null when no account is set.
        [NonPersistent]
        [Browsable(false)]
        [ExcelAliasTemplateMember]
        public string GLAccountName {
            get {
                return GLAccount == null ? string.Empty : GLAccount.Description;
            }
        }

        // Holds up to 50 characters. The bank recon check compares it against the stored copy.
        [Size(50)]
        [ExcelTemplateMember]
        [DisplayName("Cheque/Ref No.")]
        public string ReferenceNo {
            get {
                return fReferenceNo;
            }
            set {
                SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value);
            }
        }

        // Aggregated, so the charges object is saved and deleted together with the receipt. It is
        // hidden from the detail view and edited through the two facade properties below.
        [VisibleInDetailView(false)]
        [AggregatedAttribute, ExpandObjectMembers(ExpandObjectMembers.Never), VisibleInLookupListView(false), VisibleInListView(false)]
        public BankCharges BankCharges {
            get {
                return _BankCharges;
            }
            set {
                SetPropertyValue("BankCharges", ref _BankCharges, value);
            }
        }

        // Facade over the charges object's account, with no column of its own on the receipt.
        [NonPersistent]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))"),
        VisibleInListView(false), VisibleInDetailView(false), ModelDefault("LookupProperty", "GLAccountCode"), ImmediatePostData]
        public GLAccount BankChargesAccount {
            get {
                // Returns null while saving or loading, so persistence does not read through to
                // the charges object.
                if (_BankCharges != null) {
                    if (!IsSaving && !IsLoading)
                        return _BankCharges.GLAccount;
                }
                return null;
            }
            set {
                // Assignments during save or load are ignored and do not create a charges object.
                if (!IsSaving && !IsLoading) {
                    EnsureBankCharges();
                    _BankCharges.GLAccount = value;
                }
            }
        }

        // Facade over the charges object's amount. The bank recon check subtracts it from the
        // local net total.
        [NonPersistent]
        [XafDisplayName("Bank Charges")]
        [EditorAlias("BankChargesPropertyEditor")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public decimal BankChargesAmount {
            get {
                // Reads as zero during save or load, whatever the charges object holds.
                if (_BankCharges != null) {
                    if (!IsSaving && !IsLoading)
                        return _BankCharges.Amount;
                }
                return decimal.Zero;
            }
            set {
                // Creates the charges object on first set, so this setter never writes to null.
                EnsureBankCharges();
                // The field is set first so that change notification fires. The charges object
                // then receives the same value.
                SetPropertyValue(nameof(BankChargesAmount), ref _BankChargesAmount, value);
                _BankCharges.Amount = value;
            }
        }

        // Charge postings use the receipt's header bank account.
        GLAccount ISupportBankCharges.BankAccount {
            get {
                return GLAccount;
            }
        }

        // Unlike EnsureBankCharges, this always creates a new object.
        void ISupportBankCharges.CreateBankCharges() {
            CreateBankCharges();
        }

        // Recomputed on every access, with no caching. Returns the first settings row for the
        // current header account, or null when there is no account or no row.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public BankAccountSettings BankSetting {
            get {
                if (GLAccount != null)
                    return Session.Query<BankAccountSettings>().Where(o => o.GLAccount == GLAccount).FirstOrDefault();
                else
                    return null;
            }
        }

        // Creates the charges object only when it is missing, so repeated setter calls reuse the
        // same object.
        private void EnsureBankCharges() {
            if (_BankCharges == null) {
                CreateBankCharges();
            }
        }

        // Builds a new charges object linked to this receipt and points the field at it, whether
        // or not one already exists.
        private void CreateBankCharges() {
            _BankCharges = new BankCharges(Session, this);
        }
        // Used by standard numbering and passed to OR numbering as its project code.
        [ImmediatePostData]
        [DataSourceCriteria("IsActive = True")]
        [Persistent("ProjectId")]
        [RuleCompulsorySelectProject]
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        public Project Project {
            get {
                return fProject;
            }
            set {
                SetPropertyValue(nameof(Project), ref fProject, value);
            }
        }

        // Locked when no bank account is chosen or the bank account is foreign, because the
        // currency then comes from the account or the customer.
        [Persistent("CurrencyId")]
        [RuleRequiredField]
        [Appearance("DisableCurrency", Enabled = false, Criteria = "GLAccount Is Null Or (GLAccount.Currency Is Not Null And GLAccount.Currency.IsForeign)")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public Currencies Currency {
            get {
                return fCurrency;
            }
            // Because of this fallback, Currency is not left null after any assignment, provided a
            // local currency row exists.
            set {
                // Null is replaced with the first non-foreign currency found. Clearing the
                // customer therefore falls back to a local currency instead of leaving Currency
                // empty.
                if (value == null)
                    value = Session.FindObject<Currencies>(CriteriaOperator.Parse("IsForeign = 0"));
                SetPropertyValue(nameof(Currency), ref fCurrency, value);
            }
        }

        // Locked for local currencies and for reverse-rate currencies. For the latter,
        // CurrencyRate is derived from ReverseRate in OnChanged.
        [RuleRequiredField]
        [Appearance("CurrencyRate", Enabled = false, Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True")]
        [ModelDefault("EditMask", "N8"), ModelDefault("DisplayFormat", "N8")]
        [SysaVelModule1Member(ModuleValue.Initial)]
        [ExcelTemplateMember]
        public decimal CurrencyRate {
            get {
                return fCurrencyRate;
            }
            set {
                // Negative rates are ignored silently and the old value is kept. Zero is accepted.
                if (value < decimal.Zero)
                    return;
                SetPropertyValue(nameof(CurrencyRate), ref fCurrencyRate, value);
            }
        }

        // Shown only for foreign currencies flagged as reverse-rate, where users enter this value
        // instead of CurrencyRate.
        [ImmediatePostData, VisibleInListView(false), ModelDefault("EditMask", "N8"), ModelDefault("DisplayFormat", "N8"),
        Appearance("ReverseRate", Visibility = ViewItemVisibility.Hide, Criteria = "Currency Is Null Or Currency.IsForeign = False Or (Currency.IsForeign = True And Currency.ReverseRate = False)")]
        [SysaVelModule1Member(ModuleValue.Initial)]
        [ExcelTemplateMember(NumberFormat="N8")]
        public decimal ReverseRate {
            get {
                return fReverseRate;
            }
            set {
                // Zero and negative reverse rates are dropped, so the division in OnChanged never
                // sees zero.
                if (value <= decimal.Zero)
                    return;
                SetPropertyValue(nameof(ReverseRate), ref fReverseRate, value);
            }
        }

        // Hidden from views. Setting it in AfterConstruction also seeds DebtorName.
        [Persistent("PaymentReceiptInfoId")]
        [ImmediatePostData, VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        [XafDisplayName("Receive From Info")]
        public PaymentReceiptInfo PaymentReceiptInfo {
            get {
                return fPaymentReceiptInfo;
            }
            set {
                SetPropertyValue(nameof(PaymentReceiptInfo), ref fPaymentReceiptInfo, value);
            }
        }

        // The single stored payer name. ReceivedFrom aliases the same value.
        [Size(250), EditorAlias("PaymentReceiptInfoPropertyEditor"), ExcelTemplateMember]
        public string DebtorName {
            get {
                return fDebtorName;
            }
            set {
                SetPropertyValue(nameof(DebtorName), ref fDebtorName, value);
            }
        }

        // Has no column of its own and maps to DebtorName. The setter raises ReceivedFrom
        // explicitly, since the DebtorName setter notifies only DebtorName.
        [PersistentAlias("DebtorName")]
        [Size(250)]
        [ExcelTemplateMember]
        [DisplayName("Receive")]
        public string ReceivedFrom {
            get {
                return DebtorName;
            }
            set {
                DebtorName = value;
                this.RaisePropertyChangedEvent("ReceivedFrom");
            }
        }

        // Starts from the default description for this table. The bank recon check compares it
        // against the stored copy.
        [Size(250), EditorAlias("SysaVelPredefinedValuesPropertyEditor"), ExcelTemplateMember]
        public string Description {
            get {
                return fDescription;
            }
            set {
                SetPropertyValue(nameof(Description), ref fDescription, value);
            }
        }

        [Size(SizeAttribute.Unlimited), VisibleInListView(false), EditorAlias("MemoPropertyEditor")]
        public string Notes {
            get {
                return fNotes;
            }
            set {
                SetPropertyValue(nameof(Notes), ref fNotes, value);
            }
        }

        [Size(50)]
        [DisplayName("Reference 1")]
        public string Ref1 {
            get {
                return fRef1;
            }
            set {
                SetPropertyValue(nameof(Ref1), ref fRef1, value);
            }
        }

        [Size(50)]
        [DisplayName("Reference 2")]
        public string Ref2 {
            get {
                return fRef2;
            }
            set {
                SetPropertyValue(nameof(Ref2), ref fRef2, value);
            }
        }

        [Size(50)]
        [DisplayName("Reference 3")]
        public string Ref3 {
            get {
                return fRef3;
            }
            set {
                SetPropertyValue(nameof(Ref3), ref fRef3, value);
            }
        }

        [Size(50)]
        [DisplayName("Reference 4")]
        public string Ref4 {
            get {
                return fRef4;
            }
            set {
                SetPropertyValue(nameof(Ref4), ref fRef4, value);
            }
        }

        [Size(50)]
        [DisplayName("Reference 5")]
        public string Ref5 {
            get {
                return fRef5;
            }
            set {
                SetPropertyValue(nameof(Ref5), ref fRef5, value);
            }
        }

        public string Remark1 {
            get {
                return fRemark1;
            }
            set {
                SetPropertyValue(nameof(Remark1), ref fRemark1, value);
            }
        }

        public string Remark2 {
            get {
                return fRemark2;
            }
            set {
                SetPropertyValue(nameof(Remark2), ref fRemark2, value);
            }
        }

        public string Remark3 {
            get {
                return fRemark3;
            }
            set {
                SetPropertyValue(nameof(Remark3), ref fRemark3, value);
            }
        }

        public string Remark4 {
            get {
                return fRemark4;
            }
            set {
                SetPropertyValue(nameof(Remark4), ref fRemark4, value);
            }
        }

        public string Remark5 {
            get {
                return fRemark5;
            }
            set {
                SetPropertyValue(nameof(Remark5), ref fRemark5, value);
            }
        }

        // Set by its calculator. Changes are notified through SetPropertyValue like any other
        // field.
        [EditorAlias("SysaVelPayAllEditor")]
        [CalculatedValue(typeof(TotalAmountCalculator))]
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        public decimal TotalAmount {
            get {
                return fTotalAmount;
            }
            set {
                SetPropertyValue(nameof(TotalAmount), ref fTotalAmount, value);
            }
        }

        [CalculatedValue(typeof(TotalAmountLocalCalculator)), Appearance("TotalAmountLocal", Enabled = false), VisibleInListView(false)]
        public decimal TotalAmountLocal {
            get {
                return fTotalAmountLocal;
            }
            set {
                SetPropertyValue(nameof(TotalAmountLocal), ref fTotalAmountLocal, value);
            }
        }

        [SysaVelMultipleModuleMember(ModuleValue.Normal, ModuleValue2.Logic),
        CalculatedValue(typeof(TaxExclusiveTotalAmountCalculator)), ModelDefault("AllowEdit", "false"), XafDisplayName("Taxable Amt")]
        public decimal TaxExclusiveTotalAmount {
            get {
                return _TaxableTotalAmount;
            }
            set {
                SetPropertyValue("TaxExclusiveTotalAmount", ref _TaxableTotalAmount, value);
            }
        }

        [SysaVelMultipleModuleMember(ModuleValue.Normal, ModuleValue2.Logic),
        CalculatedValue(typeof(TaxExclusiveTotalAmountLocalCalculator)), ModelDefault("AllowEdit", "false"), XafDisplayName("Taxable Amt Local")]
        public decimal TaxExclusiveTotalAmountLocal {
            get {
                return _TaxableTotalAmountLocal;
            }
            set {
                SetPropertyValue("TaxExclusiveTotalAmountLocal", ref _TaxableTotalAmountLocal, value);
            }
        }

        [CalculatedValue(typeof(SubtotalAmountCalculator)), VisibleInListView(false)]
        public decimal SubtotalAmount {
            get {
                return _SubtotalAmount;
            }
            set {
                SetPropertyValue("SubtotalAmount", ref _SubtotalAmount, value);
            }
        }
        [CalculatedValue(typeof(SubtotalAmountLocalCalculator)), VisibleInListView(false)]
        public decimal SubtotalAmountLocal {
            get {
                return _SubtotalAmountLocal;
            }
            set {
                SetPropertyValue("SubtotalAmountLocal", ref _SubtotalAmountLocal, value);
            }
        }

        [VisibleInListView(false), ModelDefault("AllowEdit", "False")]
        [CalculatedValue(typeof(TaxTotalAmountCalculator))]
        public decimal TaxTotalAmount {
            get {
                return _TaxTotalAmount;
            }
            set {
                SetPropertyValue("TaxTotalAmount", ref _TaxTotalAmount, value);
            }
        }

        [VisibleInListView(false), ModelDefault("AllowEdit", "False")]
        [CalculatedValue(typeof(TaxTotalAmountLocalCalculator))]
        public decimal TaxTotalAmountLocal {
            get {
                return _TaxTotalAmountLocal;
            }
            set {
                SetPropertyValue("TaxTotalAmountLocal", ref _TaxTotalAmountLocal, value);
            }
        }

        // Withholding tax on a receipt is treated as creditable. The detail lines supply the
        // per-line values.
        WTaxType ISupportWTax.WTaxType => WTaxType.Creditable;
        IEnumerable<IWTax> ISupportWTax.WTaxDetails => Details;


        [SysaVelModule2Member(ModuleValue2.WTax), VisibleInListView(false), ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(WTaxTotalAmountCalculator))]
        public decimal WTaxTotalAmount {
            get {
                return _WTaxTotalAmount;
            }
            set {
                SetPropertyValue("WTaxTotalAmount", ref _WTaxTotalAmount, value);
            }
        }

        [SysaVelModule2Member(ModuleValue2.WTax), VisibleInListView(false), ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(WTaxTotalAmountLocalCalculator))]
        public decimal WTaxTotalAmountLocal {
            get {
                return _WTaxTotalAmountLocal;
            }
            set {
                SetPropertyValue("WTaxTotalAmountLocal", ref _WTaxTotalAmountLocal, value);
            }
        }

        IEnumerable<IWVat> ISupportWVat.WVatDetails => Details;

        [SysaVelModule2Member(ModuleValue2.WTax), VisibleInListView(false), ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(WTaxTotalAmountCalculator))]
        public decimal WVatTotalAmount {
            get {
                return _WVatTotalAmount;
            }
            set {
                SetPropertyValue("WVatTotalAmount", ref _WVatTotalAmount, value);
            }
        }

        [SysaVelModule2Member(ModuleValue2.WTax), VisibleInListView(false), ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(WTaxTotalAmountLocalCalculator))]
        public decimal WVatTotalAmountLocal {
            get {
                return _WVatTotalAmountLocal;
            }
            set {
                SetPropertyValue("WVatTotalAmountLocal", ref _WVatTotalAmountLocal, value);
            }
        }

        // Set by its calculator. On new receipts a change recomputes bank charges, and DueAmount
        // adds the rounding adjustment to it.
        [CalculatedValue(typeof(NetTotalAmountCalculator))]
        [Appearance("NetTotalAmount", Enabled = false)]
        public decimal NetTotalAmount {
            get {
                return _NetTotalAmount;
            }
            set {
                SetPropertyValue("NetTotalAmount", ref _NetTotalAmount, value);
            }
        }

        [CalculatedValue(typeof(NetTotalAmountLocalCalculator))]
        [Appearance("NetTotalAmountLocal", Enabled = false), VisibleInListView(false)]
        public decimal NetTotalAmountLocal {
            get {
                return _NetTotalAmountLocal;
            }
            set {
                SetPropertyValue("NetTotalAmountLocal", ref _NetTotalAmountLocal, value);
            }
        }

        // Read-only flag. When set, it adds the post-dated status.
        [XafDisplayName("P.D. Cheque")]
        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        [ExcelTemplateMember]
        public bool IsPostDatedCheque {
            get {
                return fIsPostDatedCheque;
            }
            set {
                SetPropertyValue(nameof(IsPostDatedCheque), ref fIsPostDatedCheque, value);
            }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public DateTime ChequeDate {
            get {
                return fChequeDate;
            }
            set {
                SetPropertyValue(nameof(ChequeDate), ref fChequeDate, value);
            }
        }

        [VisibleInListView(false), Browsable(false)]
        public DateTime ChequePreparedDate {
            get {
                return fChequePreparedDate;
            }
            set {
                SetPropertyValue(nameof(ChequePreparedDate), ref fChequePreparedDate, value);
            }
        }

        [VisibleInListView(false)]
        public DateTime ChequeReceivedDate {
            get {
                return fChequeReceivedDate;
            }
            set {
                SetPropertyValue(nameof(ChequeReceivedDate), ref fChequeReceivedDate, value);
            }
        }

        // Read-only flag. When set, CollectGLPostingItems adds reversing items dated at
        // BouncedChequeDate.
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        [XafDisplayName("Bounced Cheque")]
        [ModelDefault("AllowEdit", "False")]
        public bool IsBouncedCheque {
            get {
                return fIsBouncedCheque;
            }
            set {
                SetPropertyValue(nameof(IsBouncedCheque), ref fIsBouncedCheque, value);
            }
        }

        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public DateTime BouncedChequeDate {
            get {
                return fBouncedChequeDate;
            }
            set {
                SetPropertyValue(nameof(BouncedChequeDate), ref fBouncedChequeDate, value);
            }
        }

        [Persistent("SalesPersonId")]
        [DataSourceCriteria("IsActive = True")]
        [VisibleInListView(false)]
        [DisplayName("Agent")]
        [RuleCompulsorySelectAgent(TargetCriteria = "IsARReceipt")]
        [ExcelTemplateMember]
        public SalesPersons SalesPerson {
            get {
                return fSalesPerson;
            }
            set {
                SetPropertyValue(nameof(SalesPerson), ref fSalesPerson, value);
            }
        }

        [Browsable(false), VisibleInListView(false), Persistent("DepartmentId")]
        public Department Department {
            get {
                return fDepartment;
            }
            set {
                SetPropertyValue(nameof(Department), ref fDepartment, value);
            }
        }
        [RuleCompulsorySelectCostCentre(TargetCriteria = "IsARReceipt")]
        [DataSourceCriteria("IsActive = True"), Persistent("CostCentreId"), ExcelTemplateMember, VisibleInListView(false)]
        public CostCentre CostCentre {
            get {
                return fCostCentre;
            }
            set {
                SetPropertyValue(nameof(CostCentre), ref fCostCentre, value);
            }
        }


        // Not copied when a receipt is cloned.
        [NonCloneable]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public bool IsDepositDoc {
            get { return _IsDepositDoc; }
            set { SetPropertyValue(nameof(IsDepositDoc), ref _IsDepositDoc, value); }
        }

        // The initial value comes from GetPostDescToGLOption in AfterConstruction.
        [VisibleInListView(false)]
        [VisibleInDetailView(true)]
        [DisplayName("Post Description To GL")]
        public bool PostGLDescription {
            get { return _PostGLDescription; }
            set { SetPropertyValue(nameof(PostGLDescription), ref _PostGLDescription, value); }
        }

        // Header description handed to GL posting.
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        string IPostDescription.PostDescription {
            get {
                return Description;
            }
        }

        // The payer name handed to GL posting.
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        string IPostDescription.PostPayReceiveDescription {
            get {
                return ReceivedFrom;
            }
        }

        // Aggregated, so details are saved and deleted with the receipt. It is also the source for
        // the tax, withholding, project, cost-centre and posting views below.
        [Association("ReceiptDetailsReferencesReceipts", typeof(ReceiptDetail)), Aggregated]
        [ExcelTemplateMember]
        public XPCollection<ReceiptDetail> Details {
            get { return GetCollection<ReceiptDetail>(nameof(Details)); }
        }

        // The sum of Payment across matched AR rows. It is zero when none exist.
        protected decimal MatchedAmount {
            get { return MatchedDetails.Sum(o => o.Payment); }
        }

        [DevExpress.ExpressApp.CollectionOperationSet(AllowAdd = false, AllowRemove = false), Aggregated]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [SerializationStrategy(SerializeStrategy.ExcludeFromSerializing)]
        public XPCollection<ARMatchedData> MatchedDetails {
            get {
                // Built lazily from PaymentId equal to this Id and then cached. Matches created
                // later in another collection are not seen.
                if (_MatchedDetails == null)
                    _MatchedDetails = new XPCollection<ARMatchedData>(base.Session, new BinaryOperator("PaymentId", this.Id));
                return _MatchedDetails;
            }
        }

        // Detail lines take the opposite side in posting.
        DRCR IAccountDoc.DRCR {
            get {
                // A receipt always posts its bank side as a debit.
                return DRCR.DR;
            }
        }

        // The journal code reported to posting differs from the class-level JournalType attribute
        // value.
        string IAccountDoc.JournalType {
            get {
                return "OR";
            }
        }

        TranxType IAccountDoc.TransactionType {
            get {
                return TranxType.GL;
            }
        }

        // The document description seen through IDocBase is the payer name, not the Description
        // field.
        string IDocBase.Description {
            get {
                return DebtorName;
            }
        }

        // Passed to the tax calculators to decide whether detail amounts include tax.
        [SysaVelMultipleModuleMember(ModuleValue.Normal, ModuleValue2.Logic), ImmediatePostData]
        [ExcelTemplateMember]
        public bool IsTaxInclusive {
            get {
                return _isTaxInclusive;
            }
            set {
                SetPropertyValue("IsTaxInclusive", ref _isTaxInclusive, value);
            }
        }

        // A plain auto-property, so assignments raise no change notification.
        [DbType("date"), VisibleInListView(false), VisibleInDetailView(false), ModelDefault("AllowEdit", "False"), NonCloneable]
        public DateTime? ClearedDate { get; set; }

        // Adds nothing beyond the base load.
        protected override void OnLoaded() {
            base.OnLoaded();
        }

        [NonPersistent]
        [Browsable(false)]
        public bool IsDebtorRequired {
            get { return _DebtorRequired; }
            protected set {
                _DebtorRequired = value;
            }
        }

        // Backs the save rule. It fails with the currency message when this getter returns false.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate = "Current currency is {0:Currency}. Using different foreign currency in one transaction is not allowed.")]
        public bool IsBankCurrencyValid {
            get {
                // A foreign bank account must match the customer's currency. Without a customer,
                // no detail may use a foreign account in a different foreign currency. A local
                // bank account always passes.
                if (this.GLAccount != null && this.GLAccount.Currency != null && this.GLAccount.Currency.IsForeign) {
                    if (Debtor != null) {
                        // Compares currency objects by reference, as with other XPO object
                        // comparisons here.
                        return this.GLAccount.Currency == Debtor.Currency;
                    } else {
                        // Details without a GL account are ignored by this check.
                        var invalidDetail = Details.Where(o => o.GLAccount != null && o.GLAccount.Currency != null && o.GLAccount.Currency.IsForeign && o.GLAccount.Currency != this.GLAccount.Currency).FirstOrDefault();
                        return invalidDetail == null;
                    }
                } else
                    return true;
            }
        }

        [NonPersistent]
        [Browsable(false)]
        public bool IsBankAccountRequired
        {
            get {
                // Opening-balance documents and multi-payment receipts do not need a header bank
                // account, because multi-payment lines carry their own deposit accounts.
                if (this is IOpeningBalance)
                    return false;
                else if (this != null && this.UseMultiPayment)
                    return false;
                else return true;
            }
        }

        // Exposes the owned charges object to the bank-charges helpers.
        IBankCharges ISupportBankCharges.BankCharges {
            get {
                return BankCharges;
            }
        }

        // Marks the charges as incurred on money received.
        BankChargesType ISupportBankCharges.ChargesType {
            get {
                return BankChargesType.ReceivePayment;
            }
        }

        // Combines the detail descriptions through the posting helper.
        string IGLPostingDetailDescription.DetailDescription {
            get {
                return GLPostingHelper.GetDetailDescription(Details.Select(o => o.Description));
            }
        }

        // Rounding is posted against the header bank account.
        GLAccount ICashRounding.FromAccount {
            get {
                return GLAccount;
            }
        }

        // Shown only for the listed countries.
        [Country("MY;BN;SG;KH")]
        public GLAccount RoundingAdjustmentAccount {
            get {
                return _RoundingAdjustmentAccount;
            }
            set {
                SetPropertyValue("RoundingAdjustmentAccount", ref _RoundingAdjustmentAccount, value);
            }
        }

        // Computed by its calculator from the expression given here. With IsRounding off, the
        // expression is 0.
        [Country("MY;BN;SG;KH")]
        [XafDisplayName("Rounding Adj")]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(RoundingAdjustmentCalculator), "IIf(IsRounding, NetTotalAmount, 0)")]
        public decimal RoundingAdjustment {
            get {
                return _RoundingAdjustment;
            }
            set {
                SetPropertyValue("RoundingAdjustment", ref _RoundingAdjustment, value);
            }
        }

        // Example: an adjustment of -0.02 at a rate of 4.2 gives -0.084 in local currency.
        [CalculatedValue(typeof(CurrencyCalculator), "RoundingAdjustment * CurrencyRate")]
        [Country("MY;BN;SG;KH")]
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public decimal RoundingAdjustmentLocal {
            get {
                return _RoundingAdjustmentLocal;
            }
            set {
                SetPropertyValue("RoundingAdjustmentLocal", ref _RoundingAdjustmentLocal, value);
            }
        }

        // The amount actually collected is the net total plus the rounding adjustment. Example:
        // net 10.02 with an adjustment of -0.02 gives 10.00. The multi-payment save rule compares
        // the payment lines against this value.
        [PersistentAlias("NetTotalAmount+RoundingAdjustment")]
        public decimal DueAmount {
            get {
                return NetTotalAmount + RoundingAdjustment;
            }
        }

        // The local counterpart of DueAmount. Multi-payment helpers read it as TotalPaymentLocal.
        [PersistentAlias("NetTotalAmountLocal+RoundingAdjustmentLocal"), VisibleInListView(false), VisibleInDetailView(false)]
        public decimal DueAmountLocal {
            get {
                return NetTotalAmountLocal + RoundingAdjustmentLocal;
            }
        }

        // Cash rounding starts from the net total before any adjustment.
        decimal ICashRounding.BaseTotalAmount {
            get {
                return NetTotalAmount;
            }
        }

        // Toggling it re-raises DueAmount and the tax-exclusive totals through OnChanged.
        [Country("MY;BN;SG;KH")]
        [ExcelTemplateMember]
        [ImmediatePostData, XafDisplayName("Rounding")]
        public bool IsRounding {
            get {
                return _IsRounding;
            }
            set {
                SetPropertyValue("IsRounding", ref _IsRounding, value);
            }
        }

        #region ITaxableDoc Members
        // Two details with tax codes and charges without one still count as taxable.
        bool ITaxableDoc.IsTaxable() {
            // Taxable when any detail has a tax code or the bank charges do.
            return Details.Where(o => o.TaxCode != null).Count() > 0 || (this.BankCharges != null && this.BankCharges.TaxCode != null);
        }
        #endregion

        #region IGLPosting Members

        // The same detail collection serves as the posting detail items.
        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems {
            get {
                return Details;
            }
        }

        // Forwards to the protected virtual method, so subclasses can add their own posting items.
        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args) {
            CollectGLPostingItems(args);
        }

        protected virtual void CollectGLPostingItems(CollectGLPostingItemsArguments args) {
            // A bounced cheque adds a reversing item for each detail, with every amount negated
            // and the description suffixed "(Bounced)", dated at the bounce date. Receipts that
            // have not bounced add nothing here.
            if (IsBouncedCheque) {
                foreach (ReceiptDetail detail in Details) {
                    BouncedChequeAccountDetailItem item = new BouncedChequeAccountDetailItem(detail.Id) {
                        Doc = this,
                        Description = String.Format("{0} ({1})", detail.Description, "Bounced"),
                        ReferenceNo = detail.ReferenceNo,
                        Department = detail.Department,
                        CostCentre = detail.CostCentre,
                        Project = detail.Project,
                        Amount = -detail.Amount,
                        AmountLocal = -detail.AmountLocal,
                        GLAccount = detail.GLAccount,
                        Pos = detail.Pos,
                        TaxCode = detail.TaxCode,
                        IsTaxInclusive = detail.IsTaxInclusive,
                        TaxRate = detail.TaxRate,
                        TaxClass = detail.TaxClass,
                        TaxClassValue = detail.TaxClassValue,
                        TaxClassValueRef = detail.TaxClassValueRef,
                        SubAmount = -detail.SubAmount,
                        SubAmountLocal = -detail.SubAmountLocal,
                        TaxAmount = -detail.TaxAmount,
                        TaxAmountLocal = -detail.TaxAmountLocal,
                        NetAmount = -detail.NetAmount,
                        NetAmountLocal = -detail.NetAmountLocal,
                        TaxExclusiveAmount = -detail.TaxExclusiveAmount,
                        TaxExclusiveAmountLocal = -detail.TaxExclusiveAmountLocal,
                        BouncedDate = BouncedChequeDate,
                        GroupPosting = false
                    };
                    // Each reversing item is posted individually, because GroupPosting is false.
                    args.PostingItems.Add(item);
                }
            }
        }
        #endregion

        #region IMasterProject Members

        // Header project used as the default for detail lines.
        Project IMasterProject.Project {
            get {
                return Project;
            }
        }


        IList<IDetailProject> IMasterProject.Details {
            get {
                // Returns an array copy, so the caller cannot add or remove details through it.
                return Details.ToArray();
            }
        }

        #endregion

        #region IMasterCostCentre Members

        // Header cost centre exposed to helpers for detail lines.
        CostCentre IMasterCostCentre.CostCentre {
            get {
                return CostCentre;
            }
        }


        // Array copy, so callers see a snapshot of the details.
        IList<IDetailCostCentre> IMasterCostCentre.Details {
            get {
                return Details.ToArray();
            }
        }

        #endregion

        #region IMasterPaymentReceiptInfo Members

        // Header payer info exposed to helpers for detail lines.
        PaymentReceiptInfo IMasterPaymentReceiptInfo.PaymentReceiptInfo {
            get {
                return PaymentReceiptInfo;
            }
        }

        // Array copy, so callers see a snapshot of the details.
        IList<IDetailPaymentReceiptInfo> IMasterPaymentReceiptInfo.Details {
            get {
                return Details.ToArray();
            }
        }

        #endregion

        // Receipts report no one-cent local difference.
        decimal IAccountDoc.TotalLocalOneCentsDiff { get { return decimal.Zero; } }
        // Lets the base document class work with the details without knowing their type.
        protected override System.Collections.IList DetailsCollection {
            get { return Details; }
        }

        #region ISupportBankRecon
        // Reports the recon found by the last UpdateBankReconNeeded call. It is null before any
        // call.
        BankReconciliation ISupportBankRecon.BankRecon => _BankRecon;
        private BankReconciliation _BankRecon;

        // Reading this property refreshes _BankRecon as a side effect. Example of the debit check:
        // a net local of 1000 with charges of 15 requires the recon's local debit to be exactly
        // 985.
        bool ISupportBankRecon.UpdateBankReconNeeded {
            get {
                // Looks up the recon row by this receipt's Id as the source key. The false
                // argument is passed through to FindObject.
                _BankRecon = base.Session.FindObject<BankReconciliation>(new BinaryOperator("SourceKey", this.Id), false);
                if (_BankRecon == null || !_BankRecon.ClearDate.HasValue)
                    return false;
                // Returns false, which is read as no recon update needed, unless a cleared bank
                // recon exists and its account, local debit (net local minus bank charges), entry
                // date, code and customer still match this receipt. Any change to those keys stops
                // the recon path.
                if (_BankRecon.GLAccount != GLAccount || _BankRecon.DebitLocal != (NetTotalAmountLocal - BankChargesAmount)
                    || _BankRecon.EntryDate != DocDate || _BankRecon.DocumentCode != DocCode
                    || (DefaultDebtor != null && Debtor != DefaultDebtor))
                    return false;
                else {
                    // The "AllowModifyAfterBankRecon" setting defaults to false, so the stricter
                    // comparison below applies unless it is enabled.
                    bool allowModifyAfterBankRecon = SystemData.GetSystemData(this.Session, "AllowModifyAfterBankRecon", false);
                    if (!allowModifyAfterBankRecon) {
                        // The stored copy is reloaded in a separate session so the header text
                        // fields can be compared against the database rather than against the
                        // in-memory edits.
                        using (Session newSession = new Session(base.Session.DataLayer)) {
                            // The true argument forces a reload from the database, so unsaved
                            // edits in the main session do not show in the copy.
                            Receipt receipt = newSession.GetObjectByKey<Receipt>(this.Id, true);
                            if (receipt.Description != Description || receipt.SalesPerson?.Id != SalesPerson?.Id ||
                                receipt.Project?.Id != Project?.Id || receipt.CostCentre?.Id != CostCentre?.Id ||
                                receipt.Ref1 != Ref1 || receipt.Ref2 != Ref2 || receipt.Ref3 != Ref3 || receipt.Ref4 != Ref4 || receipt.Ref5 != Ref5
                                || receipt.Remark1 != Remark1 || receipt.Remark2 != Remark2 || receipt.Remark3 != Remark3 || receipt.Remark4 != Remark4 || receipt.Remark5 != Remark5
                                || receipt.ReferenceNo != ReferenceNo)
                                return false;
                        }
                        // When modifying after recon is disallowed, the update also requires new
                        // AR matching rows waiting to be saved in this session. Header-only edits
                        // return false.
                        var newMatchedDetails = base.Session.GetObjectsToSave().OfType<ARMatchedData>();
                        if (newMatchedDetails == null || newMatchedDetails.Count() == 0)
                            return false;
                    }
                    return true;
                }
            }
        }
        #endregion ISupportBankRecon
        #region IUniqueKey
        // Hands the current code to the unique-key checks.
        string IUniqueKey.GetCurrentCode() {
            return DocCode;
        }

        // Used when a new code must be issued for this receipt.
        void IUniqueKey.GetNextCode() {
            // Regenerates using the standard table numbering, not the bank's own OR format.
            DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
        }

        // These three names tie the unique-key checks to the Receipts table and its ReceiptCode
        // column.
        string IUniqueKey.TableName => "Receipts";

        string IUniqueKey.DocCodeColumnName => "ReceiptCode";

        string IUniqueKey.DocCodePropertyName => "DocCode";

        // Batch email goes to the customer. It is null when no customer is set.
        ICompany ISupportBatchEmail.Company => Debtor;

        string ISupportBatchEmail.Code => DocCode;

        #endregion
        // Also switches IsBankAccountRequired and the payment-method required rule.
        [ImmediatePostData, VisibleInListView(false)]
        public bool UseMultiPayment {
            get { return fUseMultiPayment; }
            set { SetPropertyValue(nameof(UseMultiPayment), ref fUseMultiPayment, value); }
        }

        // Aggregated, so payment lines are saved and deleted with the receipt. The save rule
        // compares their amounts against DueAmount.
        [Association("Receipt-MultiPayments"), Aggregated]
        public XPCollection<GLARPaymentMethod> MultiPayments {
            get { return GetCollection<GLARPaymentMethod>(nameof(MultiPayments)); }
        }

        // Not stored, so only the instance that sets it skips GL posting in OnSaving.
        [SysaVelModule1Member(ModuleValue.Normal2), VisibleInDetailView(false), VisibleInListView(false)]
        [NonPersistent]
        public bool TransferredDeposit { get; set; }

        bool ISupportMultiPayment.UseMultiPayment {
            get { return UseMultiPayment; }
            set { UseMultiPayment = value; }
        }

        // Multi-payment totals use DueAmount, which includes rounding, so lines must cover the
        // rounded amount.
        decimal ISupportMultiPayment.TotalPayment {
            get { return DueAmount; }
        }

        decimal ISupportMultiPayment.TotalPaymentLocal {
            get { return DueAmountLocal; }
        }

        IEnumerable<IPaymentMethod> ISupportMultiPayment.MultiPayments {
            get { return MultiPayments; }
        }

        // Presents the receipt as its own single payment line, using the header bank account.
        GLAccount IPaymentMethod.DepositTo {
            get { return GLAccount; }
        }

        string IPaymentMethod.Description {
            get { return DebtorName; }
        }

        // The single-line view reports the net total without the rounding adjustment, unlike
        // TotalPayment.
        decimal IPaymentMethod.Amount {
            get { return NetTotalAmount; }
        }

        decimal IPaymentMethod.AmountLocal {
            get { return NetTotalAmountLocal; }
        }

        // Backs IsESales. Nothing else in this class reads it.
        private bool _IsESales;

        // Shown only for the PH country setting, and hidden from both views.
        [VisibleInDetailView(false), VisibleInListView(false), ImmediatePostData, DisplayName("e-Sales")]
        [Country("PH")]
        public bool IsESales {
            get => _IsESales;
            set { SetPropertyValue(nameof(IsESales), ref _IsESales, value); }
        }
    }
}
