/*
 * Defines a supplier deposit document, stored through XPO and shown in XAF. It posts the deposit
 * to the general ledger and tracks how much of it is later refunded, forfeited or transferred.
 * Edits flow through OnChanged, which chains currency, rate, bank-charge and document-code updates
 * as the supplier, date, currency or bank account change. On a root save, OnSaving numbers new
 * refund rows, totals refunds and forfeits, and rejects totals above the deposit amount. It then
 * builds GL lines for the deposit, any multi-payment split and bank charges, with separate
 * postings for refunds and forfeits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.MultiPayment;
using PelriNo.BO.Others;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.ValidationRules;
using Xpand.Persistent.Base.General;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.AP
{
    // Saving with UseMultiPayment on requires the multi-payment rows to sum exactly to Amount. In
    // that mode the appearance rules disable GLAccount and hide the bank-charge fields. The refund
    // and forfeit grids stay disabled until their switches are on, and UseMultiPayment is locked
    // for documents dated before the cutoff. AmountLocal is declared as Amount * CurrencyRate.
    [SysaVelModule(ModuleValue.SUPPLY_CHAIN_MANAGEMENT)]
    [Country("MY;KH")]
    [NavigationItem("AP")]
    [DocType("APDP")]
    [VisibleInReports]
    [DefaultProperty("DocCode")]
    [FriendlyKeyProperty("DocCode")]
    [XafDisplayName("Supplier Deposits")]
    [ModelDefault("IsCloneable", "true")]
    [RuleCriteria("CreditorDeposits.MultiPayments_CompareDueAmount", "Save", "MultiPayments.Sum(Amount) = Amount", CustomMessageTemplate = "Amount does not equal to the received amount from multi-payments.", TargetCriteria = "UseMultiPayment = True", TargetContextIDs = "Save")]
    [Appearance("UseMultiPayment_True", Enabled = false, Criteria = "UseMultiPayment = True", TargetItems = "GLAccount")]
    [Appearance("UseMultiPayment_True_Hide", Visibility = ViewItemVisibility.Hide, Criteria = "UseMultiPayment = True", TargetItems = "BankChargesAmount;BankCharges;BankChargesAccount")]
    [Appearance("UseMultiPayment_False", Enabled = false, Criteria = "UseMultiPayment = False", TargetItems = "MultiPayments")]
    [Appearance("UseRefund_False", Enabled = false, Criteria = "UseRefund = False", TargetItems = "Refund")]
    [Appearance("UseForfeit_False", Enabled = false, Criteria = "UseForfeit = False", TargetItems = "Forfeit")]
    [Appearance("BeforeCutOff", Enabled = false, Criteria = "DocDate < CutoffDate", TargetItems = "UseMultiPayment")]
    [ImageName("BO_PV")]
    [DefaultClassOptions]
    [CalculatedMember("AmountLocal", typeof(CurrencyCalculator), "Amount * CurrencyRate")]
    public class CreditorDeposits : DocBaseObject, IUniqueKey, ISupportBankCharges, ISupportMultiPayment, IPaymentMethod, IGLPostingHistory, IGLPosting, IAccountDoc, IReferenceSimple
    {
        // Holds the DocDate an existing document had before its first date edit in this instance.
        // It stays at MinValue for new documents and is set only once, by the DocDate branch of
        // OnChanged.
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        private Creditors fCreditor;
        private string fCreditorName;
        private string fDescription;
        private string fNotes;
        private Purchasers fPurchaser;
        private DateTime fDocDate;
        private string fDocCode;
        private string fReferenceNo;
        private GLAccount fGLAccount;
        private GLAccount fDeposit;
        private Project fProject;
        private Currencies fCurrency;
        private decimal fCurrencyRate;
        // Deposit amount in document currency; OnSaving uses it as the ceiling for transferred,
        // refunded and forfeited amounts combined.
        private decimal fAmount = 0;
        private decimal fAmountLocal = 0;
        private decimal fTransferredAmount = 0;
        private BankCharges _BankCharges;
        private bool fUseRefund;
        private bool fUseForfeit;
        private bool fUseMultiPayment;
        // The refund and forfeit totals are rebuilt on each root save from their rows and reset to
        // zero when the matching switch is off.
        private decimal fTotalRefund = 0;
        private decimal fTotalForfeit = 0;

        public CreditorDeposits(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // DocDate is set while Currency and GLAccount are still null, so its OnChanged branch
            // skips the rate and code updates. The Currency and GLAccount assignments below then
            // run their own branches.
            DocDate = AppData.WorkingDate;
            Id = Guid.NewGuid();
            Currency = Currencies.GetLocalCurrency(Session);
            // With no supplier set yet, the GLAccount branch of OnChanged copies the account's
            // currency, so a bank account in another currency overrides the local default set just
            // above.
            GLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankAccount, Session);
            Deposit = DefaultInterfaceAccounts.GetDIA(DIAType.CreditorDepositAccount, Session);
            // A BankCharges child is attached to each new document, so BankChargesAmount and
            // BankChargesAccount have an object to read from.
            BankCharges = new BankCharges(Session, this);
        }

        protected override void OnSaving()
        {
            // Posting work runs only when this object is the root of the save and is not being
            // deleted; other saves go straight to base.OnSaving.
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                TotalRefund = 0;
                if (UseRefund && Refund.Count() > 0)
                {
                    // k carries across blank rows, and codes already in use are skipped. Example:
                    // for DocCode D1 with D1-RF01 present and two blank rows, the first blank
                    // tries RF01, finds it taken and gets RF02, and the second gets RF03. ToList
                    // snapshots the blank rows before any code is assigned.
                    int k = 0;
                    foreach (var aRefund in Refund.Where(a => String.IsNullOrEmpty(a.RefundCode)).ToList())
                    {
                        k++;
                        string newCode = DocCode + "-RF" + k.ToString("00");
                        while (Refund.Where(a => a.RefundCode == newCode).Any())
                        {
                            k++;
                            newCode = DocCode + "-RF" + k.ToString("00");
                        }
                        aRefund.RefundCode = newCode;

                    }
                    // The total covers every refund row, including those that already had a code.
                    TotalRefund = Refund.Sum(a => a.RefundAmount);
                }

                TotalForfeit = 0;
                if (UseForfeit && Forfeit.Count() > 0)
                {
                    TotalForfeit = Forfeit.Sum(a => a.ForfeitAmount);
                }

                // Example: Amount 1,000 with 600 transferred, 300 refunded and 200 forfeited gives
                // 1,100. The save throws, and the message shows an outstanding amount of -100. A
                // sum equal to Amount passes.
                if ((TransferredAmount + TotalRefund + TotalForfeit) > Amount)
                    throw new UserFriendlyException("Total amount of Transferred Amount, Forfeited Amount and Refund Amount cannot be greater than Outstanding Amount.\r\n\r\n"
                                            + "  Deposit Amount         :    " + Amount.ToString("N2") + "\r\n"
                                            + "- Transferred Amount   :    " + TransferredAmount.ToString("N2") + "\r\n"
                                            + "- Refunded Amount      :    " + TotalRefund.ToString("N2") + "\r\n"
                                            + "- Forfeited Amount       :    " + TotalForfeit.ToString("N2") + "\r\n"
                                            + "_________________________________________" + "\r\n"
                                            + "  Outstanding Amount  :    " + (Amount - TransferredAmount - TotalRefund - TotalForfeit).ToString("N2")
                        );

                var doc = this as IAccountDoc;
                // Runs on every root save whatever the date, before any GL transactions for this
                // document are created below.
                GLPostingHelper.CleanUp(Session, doc.Id);
                // Documents dated before the system cutoff get no deposit, bank or bank-charge
                // posting, but the refund and forfeit blocks below still run.
                if (DocDate >= CutoffDate)
                {
                    List<IAccountDetailItem> algGLPostItems = new List<IAccountDetailItem>();

                    AccountDetailItem adiDeposit = new AccountDetailItem(Id);
                    adiDeposit.GLAccount = Deposit;
                    adiDeposit.Doc = doc;
                    adiDeposit.Description = doc.Description;
                    adiDeposit.Project = doc.Project;
                    // The deposit account takes the negated totals and the bank side the positive
                    // ones. With Amount 1,000 and AmountLocal 4,200, the deposit line is -1,000 /
                    // -4,200 and the bank line +1,000 / +4,200.
                    adiDeposit.SetAmount(-doc.TotalAmount, -doc.TotalAmountLocal);
                    algGLPostItems.Add(adiDeposit);

                    if (UseMultiPayment)
                    {
                        foreach (CreditorDepositPaymentMethod paymentMethod in MultiPayments)
                        {
                            AccountDetailItem adiReceive = new AccountDetailItem(Id);
                            adiReceive.GLAccount = paymentMethod.DepositTo;
                            adiReceive.Doc = doc;
                            adiReceive.Description = doc.Description;
                            adiReceive.Project = doc.Project;
                            // Each split's stored local amount is overwritten from the document
                            // rate before posting, so 300 at rate 4.2 posts 300 / 1,260. The class
                            // rule already requires the splits to add up to Amount.
                            paymentMethod.AmountLocal = paymentMethod.Amount * CurrencyRate;
                            adiReceive.SetAmount(paymentMethod.Amount, paymentMethod.AmountLocal);
                            algGLPostItems.Add(adiReceive);
                        }

                    }
                    else // if multi receipts is not used
                    {
                        AccountDetailItem adiReceive = new AccountDetailItem(Id);
                        adiReceive.GLAccount = doc.GLAccount;
                        adiReceive.Doc = doc;
                        adiReceive.Description = doc.Description;
                        adiReceive.Project = doc.Project;
                        adiReceive.SetAmount(doc.TotalAmount, doc.TotalAmountLocal);
                        algGLPostItems.Add(adiReceive);
                    }

                    // This check is always true for this class, since it implements
                    // ISupportBankCharges. The helper decides which bank-charge lines, if any, are
                    // added.
                    if (doc is ISupportBankCharges)
                    {
                        IEnumerable<IAccountDetailItem> algBankChargesPostingItems = GLPostingHelper.GetBankChargesPostingItems(Session, doc, (ISupportBankCharges)doc);
                        algGLPostItems.AddRange(algBankChargesPostingItems);
                    }

                    List<IAccountDetailItem> algGLPost_GroupDetailItems = new List<IAccountDetailItem>();
                    // Lines implementing IGroupPosting with GroupPosting false are moved unchanged
                    // to the final list. Lines without IGroupPosting stay behind and are grouped.
                    var algGLPost_NoGroupDetailItems
                        = algGLPostItems.OfType<IGroupPosting>().Where(o => o.GroupPosting == false).Cast<IAccountDetailItem>().ToArray();
                    foreach (var adi in algGLPost_NoGroupDetailItems)
                    {
                        algGLPost_GroupDetailItems.Add(adi);
                        algGLPostItems.Remove(adi);
                    }

                    // The remaining lines are split by runtime type into taxable and non-taxable
                    // sets. Both queries are lazy, so they read algGLPostItems only when the
                    // grouping helpers enumerate them, after the removals above.
                    var algGLPost_NonTaxableDetailItems
                        = algGLPostItems.Where(o => !typeof(ITaxableAccountDetailItem).IsAssignableFrom(o.GetType()));
                    var algGLPost_TaxableDetailItems
                        =  algGLPostItems.Where(o => typeof(ITaxableAccountDetailItem).IsAssignableFrom(o.GetType())).Cast<ITaxableAccountDetailItem>();

                    algGLPost_GroupDetailItems.AddRange(GroupPostingHelper.GroupNonTaxableDetailItems(algGLPost_NonTaxableDetailItems));
                    // The bank account description is passed for taxable grouping. It is null when
                    // no bank account is set.
                    algGLPost_GroupDetailItems.AddRange(GroupPostingHelper.GroupTaxableDetailItems(doc.GLAccount?.Description, algGLPost_TaxableDetailItems));
                    if (algGLPost_GroupDetailItems.Count > 0)
                    {
                        // No transaction is created when no line survives grouping.
                        GLTransactionHelper.CreateGLTransactions(Session, doc, algGLPost_GroupDetailItems);
                    }


                }
                // Refunds post regardless of the cutoff date. Each refund credits its own
                // PaymentBy account with its negated amounts. The deposit account gets one line
                // per distinct RefundDate, carrying that date's total.
                if (UseRefund)
                {
                    List<IAccountDetailItem> lGLPost_GroupDetailItems2 = new List<IAccountDetailItem>();
                    foreach (APRefund refund in Refund)
                    {
                        // Example: refunds A 100 and B 50 on one day and C 30 on another give
                        // PaymentBy lines -100, -50 and -30, plus deposit lines +150 tied to A and
                        // +30 tied to C. The date sums are recomputed for each row, so a day with
                        // n refunds is summed n times.
                        Decimal totalSum = Refund.Where(a => a.RefundDate == refund.RefundDate).Sum(b => b.RefundAmount);
                        Decimal totalSumLocal = Refund.Where(a => a.RefundDate == refund.RefundDate).Sum(b => b.RefundAmountLocal);


                        AccountDetailItem aPBPAdi1 = new AccountDetailItem(Id);
                        aPBPAdi1.GLAccount = refund.PaymentBy;
                        // Each line's Doc is the refund row, while the transaction itself is
                        // created for the deposit document below.
                        aPBPAdi1.Doc = refund;
                        aPBPAdi1.Description = refund.Description;
                        aPBPAdi1.SetAmount(-refund.RefundAmount, -refund.RefundAmountLocal);
                        lGLPost_GroupDetailItems2.Add(aPBPAdi1);


                        AccountDetailItem aPBPAdi2 = new AccountDetailItem(Id);
                        aPBPAdi2.GLAccount = Deposit;
                        aPBPAdi2.Doc = refund;
                        aPBPAdi2.Description = refund.Description;
                        aPBPAdi2.SetAmount(totalSum, totalSumLocal);

                        // The deposit side of a date is added once, with the date's first refund.
                        if (Refund.First(a => a.RefundDate == refund.RefundDate) == refund) lGLPost_GroupDetailItems2.Add(aPBPAdi2);

                    }

                    // The refunds are posted once, after every row is added.
                    if (lGLPost_GroupDetailItems2.Count > 0) GLTransactionHelper.CreateGLTransactions(Session, doc, lGLPost_GroupDetailItems2);
                }

                // Forfeits follow the refund pattern: each forfeit credits its PostToAccount, and
                // the deposit account gets one line per distinct ForfeitDate with that date's
                // total.
                if (UseForfeit)
                {
                    List<IAccountDetailItem> lGLPost_GroupDetailItems2 = new List<IAccountDetailItem>();
                    foreach (APForfeit forfeit in Forfeit)
                    {
                        // Example: with forfeits of 40 and 60 on one date, both rows compute 100,
                        // but only the first row's deposit line of +100 is kept, against -40 and
                        // -60 on their PostToAccount lines.
                        Decimal totalSum = Forfeit.Where(a => a.ForfeitDate == forfeit.ForfeitDate).Sum(b => b.ForfeitAmount);
                        Decimal totalSumLocal = Forfeit.Where(a => a.ForfeitDate == forfeit.ForfeitDate).Sum(b => b.ForfeitAmountLocal);


                        AccountDetailItem aPBPAdi1 = new AccountDetailItem(Id);
                        aPBPAdi1.GLAccount = forfeit.PostToAccount;
                        aPBPAdi1.Doc = forfeit;
                        aPBPAdi1.Description = forfeit.Description;
                        aPBPAdi1.SetAmount(-forfeit.ForfeitAmount, -forfeit.ForfeitAmountLocal);
                        lGLPost_GroupDetailItems2.Add(aPBPAdi1);


                        AccountDetailItem aPBPAdi2 = new AccountDetailItem(Id);
                        aPBPAdi2.GLAccount = Deposit;
                        aPBPAdi2.Doc = forfeit;
                        aPBPAdi2.Description = forfeit.Description;
                        aPBPAdi2.SetAmount(totalSum, totalSumLocal);

                        if (Forfeit.First(a => a.ForfeitDate == forfeit.ForfeitDate) == forfeit) lGLPost_GroupDetailItems2.Add(aPBPAdi2);

                    }

                    if (lGLPost_GroupDetailItems2.Count > 0) GLTransactionHelper.CreateGLTransactions(Session, doc, lGLPost_GroupDetailItems2);
                }


            }


            // Reached on every save, including non-root and deleting ones, after any posting work
            // above.
            base.OnSaving();
        }
        protected override void OnDeleting()
        {
            // Any positive transferred amount blocks deletion before GL cleanup or child removal
            // starts.
            if (TransferredAmount > 0)
                throw new UserFriendlyException("Deposit has already been transferred.");

            // Uses the same Id that OnSaving posts under, and runs before the bank-charge child is
            // removed.
            GLPostingHelper.CleanUp(Session, Id);
            if (_BankCharges != null)
            {
                // The child is deleted and the field cleared, so BankChargesAmount reads 0
                // afterwards.
                _BankCharges.Delete();
                _BankCharges = null;
            }
            base.OnDeleting();
        }

        [PersistentAlias("CreditorName")]
        [DisplayName("Receive")]
        [ExcelTemplateMember]
        [Size(250)]
        public string ReceivedFrom
        {
            // ReceivedFrom aliases CreditorName; writing it writes CreditorName and raises change
            // events under both names.
            get => CreditorName;
            set
            {
                CreditorName = value;
                RaisePropertyChangedEvent(nameof(ReceivedFrom));
            }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // bIsNew is read from the session, while the DocDate and Creditor branches also
            // consult the IsNew property.
            bool bIsNew = Session.IsNewObject(this);
            if (propertyName == nameof(DocDate))
            {
                // For a new document, a date change refreshes a foreign currency's rate only when
                // the period lookup returns a positive rate; otherwise the current rate stays. It
                // also may regenerate the code from the bank setting.
                if (bIsNew)
                {
                    if (Currency != null && Currency.IsForeign && DocDate != DateTime.MinValue)
                    {
                        decimal currencyRate = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                        if (currencyRate > 0) CurrencyRate = currencyRate;
                    }

                    if (GLAccount != null)
                    {
                        UpdateDocCodeByGLAccount(BankSetting);
                    }
                }
                // For a saved document, the oldValue of the first date change is kept as
                // DefaultTransactionDate; later changes leave it alone.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue)
                    DefaultTransactionDate = (DateTime)oldValue;


                // Moving the date before the cutoff switches multi-payment off, matching the
                // appearance rule that locks the switch. Moving the date back does not turn it on
                // again.
                if (DocDate < CutoffDate)
                    UseMultiPayment = false;
            }
            else if (propertyName == nameof(Creditor))
            {
                // Clearing the supplier leaves the received-from name, currency and purchaser as
                // they were.
                if (Creditor == null) return;
                ReceivedFrom = Creditor.CompanyName;
                if (IsNew)
                {
                    // Setting Currency re-enters OnChanged: its Currency branch sets CurrencyRate,
                    // and that branch updates the bank-charge rate only if the bank charges
                    // already use the new currency. The two lines below then align the bank
                    // charges with the document currency and rate in either case.
                    Currency = Creditor.Currency;
                    Purchaser = Creditor.Purchaser;
                    if (BankCharges != null)
                    {
                        BankCharges.Currency = Currency;
                        BankCharges.CurrencyRate = CurrencyRate;
                    }
                }
            }
            else if (propertyName == nameof(Currency))
            {
                if (Currency != null)
                {
                    // Unlike the DocDate branch, this runs for new and saved documents. It falls
                    // back to the currency's DefaultPurchaseRate when the period lookup returns
                    // zero or less.
                    decimal currencyRate = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                    if (currencyRate <= 0) CurrencyRate = Currency.DefaultPurchaseRate;
                    else CurrencyRate = currencyRate;
                }
            }
            else if (propertyName == nameof(GLAccount))
            {

                // Without a supplier, the currency follows the bank account; with one, the
                // supplier's currency is kept.
                if (Creditor == null)
                {
                    if (GLAccount != null) Currency = GLAccount.Currency;
                }

                // BankSetting runs a query on each read, so it is evaluated several times in this
                // branch.
                if (bIsNew && BankSetting != null)
                {
                    // The bank-charge account comes from the bank setting, or from the default
                    // interface account for bank charges when the setting has none. The setter
                    // creates the BankCharges child if it is missing.
                    if (BankSetting.BankChargesAccount != null)
                        BankChargesAccount = BankSetting.BankChargesAccount;
                    else
                        BankChargesAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, Session);

                    // The charge amount is computed only when the setting has charge text, using
                    // the Amount current at the moment the account changes.
                    if (!String.IsNullOrEmpty(BankSetting.BankCharges))
                        GetBankChargesAmount();


                    UpdateDocCodeByGLAccount(BankSetting);


                }
            }

            else if (propertyName == nameof(CurrencyRate))
            {

                // The bank charges follow the document rate only while they share the document's
                // currency.
                if (BankCharges != null && BankCharges.Currency != null)
                {
                    if (BankCharges.Currency == Currency)
                        BankCharges.CurrencyRate = CurrencyRate;
                }
            }

        }

        #region Properties
        [ImmediatePostData]
        [ExcelTemplateMember]
        [LookupEditorMode(LookupEditorMode.Search)]
        [Persistent("CreditorId")]
        [ModelDefault("LookupProperty", "CompanyCode")]
        [VisibleInListView(false)]
        [RuleRequiredField()]
        [DisplayName("Supplier")]
        public Creditors Creditor
        {
            get => fCreditor;
            set => SetPropertyValue(nameof(Creditor), ref fCreditor, value);
        }

        [ExcelTemplateMember]
        [EditorAlias("PaymentReceiptInfoPropertyEditor")]
        [Size(250)]
        public string CreditorName
        {
            get => fCreditorName;
            set => SetPropertyValue(nameof(CreditorName), ref fCreditorName, value);
        }

        [ExcelTemplateMember]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [Size(250)]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }

        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false)]
        [EditorAlias("MemoPropertyEditor")]
        public string Notes
        {
            get => fNotes;
            set => SetPropertyValue(nameof(Notes), ref fNotes, value);
        }

        [ExcelTemplateMember]
        [Persistent("PurchaserId")]
        [VisibleInListView(false)]
        [DisplayName("Purchaser")]
        public Purchasers Purchaser
        {
            get => fPurchaser;
            set => SetPropertyValue(nameof(Purchaser), ref fPurchaser, value);
        }

        [ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        [RuleRequiredField]
        [RulePostingPeriod]
        [DisplayName("Date")]
        [ImmediatePostData]
        [NonCloneable]
        public DateTime DocDate
        {
            get => fDocDate;
            set => SetPropertyValue(nameof(DocDate), ref fDocDate, value);
        }

        [Indexed(Name = "UQ__CreditorDeposit__1AB76D000FF747D5", Unique = true)]
        [Size(30), RuleUniqueValue(CustomMessageTemplate = "Deposit '{DocCode}' already exists.")]
        [ExcelTemplateMember]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable]
        [AutoDocCode(DateField = nameof(DocDate), TableName = nameof(CreditorDeposits))]
        [DisplayName("Deposit #")]
        [ImmediatePostData]
        public string DocCode
        {
            get => fDocCode;
            set => SetPropertyValue(nameof(DocCode), ref fDocCode, value);
        }

        [ExcelTemplateMember]
        [Size(50)]
        [DisplayName("Cheque/Ref No.")]
        public string ReferenceNo
        {
            get => fReferenceNo;
            set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value);
        }

        [ExcelTemplateMember]
        [RuleRequiredField(TargetCriteria = "IsBankAccountRequired = True")]
        [DisplayName("Deposit To")]
        [ModelDefault("LookupProperty", "Description")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [ImmediatePostData]
        [Persistent("GLAccountId")]
        public GLAccount GLAccount
        {
            get => fGLAccount;
            set => SetPropertyValue(nameof(GLAccount), ref fGLAccount, value);
        }

        [ExcelTemplateMember]
        [RuleRequiredField]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 16")]
        [ModelDefault("LookupProperty", "Description")]
        [DisplayName("Deposit Acc")]
        [ImmediatePostData]
        public GLAccount Deposit
        {
            get => fDeposit;
            set => SetPropertyValue(nameof(Deposit), ref fDeposit, value);
        }

        [ExcelTemplateMember]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        [Persistent("ProjectId")]
        public Project Project
        {
            get => fProject;
            set => SetPropertyValue(nameof(Project), ref fProject, value);
        }

        [ExcelTemplateMember]
        [RuleRequiredField]
        [Appearance("DisableCurrency", Enabled = false, Criteria = "GLAccount Is Null Or (GLAccount.Currency Is Not Null And GLAccount.Currency.IsForeign)")]
        [ImmediatePostData]
        [Persistent("CurrencyId")]
        public Currencies Currency
        {
            get => fCurrency;
            set
            {
                // A null currency is replaced by a currency with IsForeign = 0 found through the
                // session, so clearing the field falls back to a local currency.
                if (value == null) value = Session.FindObject<Currencies>(CriteriaOperator.Parse("IsForeign = 0"));
                SetPropertyValue(nameof(Currency), ref fCurrency, value);
            }
        }

        [ExcelTemplateMember]
        [ModelDefault("DisplayFormat", "N8")]
        [ModelDefault("EditMask", "N8")]
        [RuleRequiredField]
        [SysaVelModule1Member(ModuleValue.MULTI_CURRENCY)]
        [Appearance("CurrencyRate", Enabled = false, Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True")]
        public decimal CurrencyRate
        {
            get => fCurrencyRate;
            set
            {
                // Negative rates are ignored and the previous rate stays; zero is accepted.
                if (value < 0) return;
                SetPropertyValue(nameof(CurrencyRate), ref fCurrencyRate, value);
            }
        }

        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public decimal Amount
        {
            get => fAmount;
            set => SetPropertyValue(nameof(Amount), ref fAmount, value);
        }

        [Appearance("AmountLocal", Enabled = false)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public decimal AmountLocal
        {
            get => fAmountLocal;
            set => SetPropertyValue(nameof(AmountLocal), ref fAmountLocal, value);
        }

        [VisibleInListView(false)]
        [ImmediatePostData]
        [NonCloneable]
        public bool UseRefund
        {
            get => fUseRefund;
            set => SetPropertyValue(nameof(UseRefund), ref fUseRefund, value);
        }

        // Aggregated rows belong to this deposit and are saved and deleted with it; NonCloneable
        // keeps refunds out of cloned documents.
        [ExcelTemplateMember]
        [NonCloneable]
        [Aggregated, Association("CreditorDeposits-APRefund")]
        public XPCollection<APRefund> Refund => GetCollection<APRefund>(nameof(Refund));

        [VisibleInListView(false)]
        [ImmediatePostData]
        [NonCloneable]
        public bool UseForfeit
        {
            get => fUseForfeit;
            set => SetPropertyValue(nameof(UseForfeit), ref fUseForfeit, value);
        }

        [ExcelTemplateMember]
        [NonCloneable]
        [Aggregated, Association("CreditorDeposits-APForfeit")]
        public XPCollection<APForfeit> Forfeit => GetCollection<APForfeit>(nameof(Forfeit));

        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool UseMultiPayment
        {
            get => fUseMultiPayment;
            set => SetPropertyValue(nameof(UseMultiPayment), ref fUseMultiPayment, value);
        }
        // These split receipts replace the single GLAccount when UseMultiPayment is on, and their
        // sum must equal Amount to save.
        [Aggregated, Association("CreditorDeposits-MultiPayments")]
        public XPCollection<CreditorDepositPaymentMethod> MultiPayments => GetCollection<CreditorDepositPaymentMethod>(nameof(MultiPayments));

        // This class never writes TransferredAmount. It counts against Amount in OnSaving and
        // blocks deletion when positive.
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [NonCloneable]
        public decimal TransferredAmount
        {
            get => fTransferredAmount;
            set => SetPropertyValue(nameof(TransferredAmount), ref fTransferredAmount, value);
        }

        #endregion Properties

        #region BankCharges
        [EditorAlias("BankChargesPropertyEditor")]
        [ImmediatePostData]
        [DisplayName("Bank Charges")]
        [NonPersistent]
        [ExcelTemplateMember]
        public decimal BankChargesAmount
        {
            // Reads 0 while the object is saving or loading, or when no BankCharges child exists;
            // otherwise it returns the child's amount.
            get
            {
                if (_BankCharges != null)
                {
                    if (!IsSaving && !IsLoading)
                        return _BankCharges.Amount;

                }
                return 0;
            }
            set
            {
                // Writing creates the child on demand, even during saving or loading, unlike the
                // BankChargesAccount setter.
                EnsureBankCharges();
                _BankCharges.Amount = value;
            }
        }
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Aggregated]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public BankCharges BankCharges
        {
            get => _BankCharges;
            set => SetPropertyValue(nameof(BankCharges), ref _BankCharges, value);
        }
        [ImmediatePostData]
        [ModelDefault("LookupProperty", "GLAccountCode")]
        [DataSourceCriteria(@"IsActive = True 
                                AND IsSubAccount = False 
                                AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))"
                        )]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonPersistent]
        [ExcelTemplateMember]
        public GLAccount BankChargesAccount
        {
            get
            {
                if (_BankCharges != null)
                {
                    if (!IsSaving && !IsLoading)
                        return _BankCharges.GLAccount;
                }
                return null;
            }
            set
            {
                // Writes during saving or loading are dropped, so the account changes only through
                // normal editing.
                if (!IsSaving && !IsLoading)
                {
                    EnsureBankCharges();
                    _BankCharges.GLAccount = value;
                }
            }
        }
        // These explicit members give the bank-charge posting helper the bank account, the charges
        // object and a receive-payment charge type.
        GLAccount ISupportBankCharges.BankAccount => GLAccount;
        IBankCharges ISupportBankCharges.BankCharges => BankCharges;
        BankChargesType ISupportBankCharges.ChargesType => BankChargesType.ReceivePayment;
        void ISupportBankCharges.CreateBankCharges() => CreateBankCharges();
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [NonPersistent]
        public BankAccountSettings BankSetting
        {
            get
            {
                // Returns the first bank account setting linked to the current GLAccount, or null
                // when there is no account or no match.
                if (GLAccount != null)
                    return Session.Query<BankAccountSettings>().Where(o => o.GLAccount == GLAccount).FirstOrDefault();
                else
                    return null;
            }
        }


        private void EnsureBankCharges()
        {
            if (_BankCharges == null)
            {
                CreateBankCharges();
            }
        }

        // Assigns the backing field directly rather than through the BankCharges property, so no
        // change notification is raised for the new child.
        private void CreateBankCharges()
        {
            _BankCharges = new BankCharges(Session, this);
        }

        #endregion BankCharges

        #region ISupportMultiPayment
        bool ISupportMultiPayment.UseMultiPayment
        {
            get { return UseMultiPayment; }
            set { UseMultiPayment = value; }
        }
        // The document reports its own Amount and AmountLocal as the multi-payment totals.
        decimal ISupportMultiPayment.TotalPayment
        {
            get { return Amount; }
        }
        decimal ISupportMultiPayment.TotalPaymentLocal
        {
            get { return AmountLocal; }
        }
        IEnumerable<IPaymentMethod> ISupportMultiPayment.MultiPayments
        {
            get { return MultiPayments; }
        }
        // The document also serves as its own payment method, with the bank account as DepositTo
        // and the supplier name as description.
        GLAccount IPaymentMethod.DepositTo
        {
            get { return GLAccount; }
        }
        string IPaymentMethod.Description
        {
            get { return CreditorName; }
        }
        [NonPersistent, Browsable(false)]
        public bool IsBankAccountRequired
        {
            get
            {
                // Returns false only when multi-payment is on, which lifts the required-field rule
                // on GLAccount. The type check is always true for this class.
                if (this is ISupportMultiPayment && ((ISupportMultiPayment)this).UseMultiPayment)
                    return false;
                return true;
            }
        }
        #endregion ISupportMultiPayment
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Browsable(false)]
        public DateTime CutoffDate => SystemData.GetCutoffDate(Session);

        #region IUniqueKey
        string IUniqueKey.GetCurrentCode()
        {
            return DocCode;
        }
        void IUniqueKey.GetNextCode()
        {
            // Regenerates DocCode from the class, document date and project.
            DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
        }
        string IUniqueKey.TableName => nameof(CreditorDeposits);
        string IUniqueKey.DocCodeColumnName => nameof(DocCode);
        string IUniqueKey.DocCodePropertyName => nameof(DocCode);
        #endregion IUniqueKey
        private void GetBankChargesAmount()
        {
            if (BankSetting != null && !String.IsNullOrEmpty(BankSetting.BankCharges))
            {
                if (BankSetting.BankCharges.EndsWith("%"))
                    BankChargesAmount = DiscountHelper.GetDiscountAmount(Amount, BankSetting.BankCharges, DiscountMethod.ByValueAndPercentage);
                else
                    BankChargesAmount = decimal.Parse(BankSetting.BankCharges);
            }
            else
                BankChargesAmount = 0;
            RaisePropertyChangedEvent("BankChargesAmount");
        }

        private void UpdateDocCodeByGLAccount(BankAccountSettings bankSetting)
        {
            if (bankSetting != null)
            {
                // DocCode changes only when the setting uses its own numbering, names a format,
                // and that transaction code exists; otherwise the current code is kept.
                if (bankSetting.UseOwnOR && bankSetting.FormatORId != null)
                {
                    TransactionCodes transCode = Session.Query<TransactionCodes>()
                                                .Where(o => o.Id == bankSetting.FormatORId)
                                                .FirstOrDefault();
                    if (transCode != null)
                        DocCode = AutoCodeGenerator.GenerateNextDocCode(transCode, DocDate, Project?.ProjectCode);
                }
            }
        }

        protected override List<string> GetObjectStatusValues()
        {
            List<string> result = new List<string>();
            // Only the cancelled status is reported; a document that is not cancelled has no
            // status values.
            if (IsCancelled) result.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            return result;
        }

        Guid IGLPostingHistory.GetGLPostingDocumentId()
        {
            return Id;
        }

        DRCR IAccountDoc.DRCR
        {
            // Fixed posting attributes follow: debit side, journal type APDP, GL transaction type
            // and no one-cent local difference.
            get { return DRCR.DR; }
        }
        string IAccountDoc.JournalType
        {
            get { return "APDP"; }
        }
        TranxType IAccountDoc.TransactionType
        {
            get { return TranxType.GL; }
        }
        decimal IAccountDoc.TotalAmount
        {
            get { return Amount; }
        }
        decimal IAccountDoc.TotalAmountLocal
        {
            get { return AmountLocal; }
        }
        decimal IAccountDoc.TotalLocalOneCentsDiff
        {
            get { return 0; }
        }
        Department IAccountDoc.Department => null;
        CostCentre IAccountDoc.CostCentre => null;
        // No detail items or details collection are exposed; postings are built directly in
        // OnSaving.
        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems => null;
        protected override System.Collections.IList DetailsCollection => null;

        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            OnCollectGLPostingItems(args);
        }
        // Empty hook that derived classes can override to take part in GL item collection; this
        // class adds nothing.
        protected virtual void OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {

        }
        // Hidden and read-only in the UI; only OnSaving writes these totals.
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        [Appearance("Total Refund", Enabled = false)]
        public decimal TotalRefund
        {
            get => fTotalRefund;
            set => SetPropertyValue(nameof(TotalRefund), ref fTotalRefund, value);
        }
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        [Appearance("Total Forfeit", Enabled = false)]
        public decimal TotalForfeit
        {
            get => fTotalForfeit;
            set => SetPropertyValue(nameof(TotalForfeit), ref fTotalForfeit, value);
        }



    }
}
