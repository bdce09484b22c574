/*
 * Keeps a persistent customer deposit document: money received from a customer into one or more
 * receiving accounts and held in a deposit account, with optional refunds, forfeits and split
 * payments. On save, OnSaving recomputes the refund and forfeit totals and fills in missing refund
 * codes. It then rejects the save when transferred, refunded and forfeited amounts together exceed
 * the deposit, clears the document's earlier GL postings and builds new ones: the receipt entry
 * when the date is on or after the system cutoff date, then separate entries for refunds and for
 * forfeits. OnChanged keeps dependent fields in step during editing: the date drives the currency
 * rate and code, the customer drives currency and agent, and the receiving account drives
 * currency, bank charges and code. Bank charges live in an aggregated BankCharges object that is
 * created at construction or on first use.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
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
using PelriNo.ValidationRules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;


namespace PelriNo.BO.AR
{
    /// <summary>
    /// The appearance rules lock GLAccount and hide the bank charge fields while multi-payment is
    /// on, and lock the MultiPayments list while it is off. They also stop documents dated before
    /// the cutoff from toggling UseMultiPayment. With multi-payment on, the save rule requires the
    /// payment lines to add up exactly to Amount. The CalculatedMember declares AmountLocal as
    /// Amount times CurrencyRate.
    /// </summary>
    [SysaVelModule(ModuleValue.ARM)]
    [Country("MY;KH")]
    [NavigationItem("AR")]
    [DocType("ARDP")]
    [VisibleInReports()]
    [DefaultClassOptions()]
    [ImageName("BO_Receipt")]
    [DefaultProperty("DocCode")]
    [FriendlyKeyProperty("DocCode")]
    [XafDisplayName("Customer Deposits")]
    [Appearance("UseMultiPayment_True", Criteria = "UseMultiPayment = True", TargetItems = "GLAccount", Enabled = false)]
    [Appearance("UseMultiPayment_True_Hide", Criteria = "UseMultiPayment = True", TargetItems = "BankChargesAmount;BankCharges;BankChargesAccount", Visibility = ViewItemVisibility.Hide)]
    [Appearance("UseMultiPayment_False", Criteria = "UseMultiPayment = False", TargetItems = "MultiPayments", Enabled = false)]
    [Appearance("UseRefund_False", Criteria = "UseRefund = False", TargetItems = "Refund", Enabled = false)]
    [Appearance("UseForfeit_False", Criteria = "UseForfeit = False", TargetItems = "Forfeit", Enabled = false)]
    [Appearance("BeforeCutOff", Criteria = "DocDate < CutoffDate", TargetItems = "UseMultiPayment", Enabled = false)]
    [ModelDefault("IsCloneable", "true")]
    [RuleCriteria("DebtorDeposits.MultiPayments_CompareDueAmount", DefaultContexts.Save, "MultiPayments.Sum(Amount) = Amount", "Amount does not equal to the received amount from multi-payments.", TargetCriteria = "UseMultiPayment = True")]
    [CalculatedMember("AmountLocal", typeof(CurrencyCalculator), "Amount * CurrencyRate")]
    public class DebtorDeposits : DocBaseObject, IAccountDoc, IGLPosting, IPaymentMethod, IUniqueKey, ISupportDocBase, ISupportBankCharges, ISupportMultiPayment, IGLPostingHistory
    {
        /// <summary>
        /// XPO uses this session constructor both for new objects and for objects loaded from the
        /// database.
        /// </summary>
        public DebtorDeposits(Session session) : base(session) { }
        /// <summary>
        /// Set only in OnChanged, to the date held before the first DocDate change once IsNew is
        /// false. It stays MinValue until then, and because it is non-persistent it is lost on
        /// reload.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        /// <summary>
        /// XPO calls this only for newly created objects. DocDate is assigned before Currency, so
        /// that when the Currency branch of OnChanged looks up the period rate it already has a
        /// date. Assigning GLAccount also runs the GLAccount branch of OnChanged, which can replace
        /// Currency with the account's currency because no customer is set yet.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            DocDate = AppData.WorkingDate;
            Id = Guid.NewGuid();
            Currency = Currencies.GetLocalCurrency(Session);
            GLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankAccount, Session);
            Deposit = DefaultInterfaceAccounts.GetDIA(DIAType.DebtorDepositAccount, Session);
            BankCharges = new BankCharges(Session, this);
        }

        /// <summary>
        /// Runs only when this object is the root of its object space and is not marked for
        /// deletion. Nested or deleting saves skip all totals, checks and postings.
        /// </summary>
        protected override void OnSaving()
        {
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                // Reset first, so that switching refunds off or emptying the list also clears the
                // stored total.
                TotalRefund = 0;
                if (UseRefund && Refund.Count() > 0)
                {
                    // The counter runs across all blank refunds and skips codes already in use.
                    // With DocCode "D1", one refund already coded "D1-RF01" and two blank ones,
                    // the first blank tries RF01, finds it taken and takes RF02; the second then
                    // gets RF03.
                    int i = 0;
                    // ToList fixes the set of blank refunds before codes are written into them.
                    foreach (var item in Refund.Where(a => string.IsNullOrEmpty(a.RefundCode)).ToList())
                    {
                        i++;
                        string newCode = "";
                        // The "00" format pads to two digits, so the ninth code is RF09 and a
                        // hundredth would be RF100.
                        newCode = DocCode + "-RF" + i.ToString("00");
                        while (Refund.Where(a => a.RefundCode == newCode).Any())
                        {
                            i++;
                            newCode = DocCode + "-RF" + i.ToString("00");
                        }
                        item.RefundCode = newCode;
                    }
                    TotalRefund = Refund.Sum(a => a.RefundAmount);
                }

                // Forfeit totals follow the same rule as refunds: zero unless forfeits are enabled
                // and present.
                TotalForfeit = 0;
                if (UseForfeit && Forfeit.Count() > 0)
                    TotalForfeit = Forfeit.Sum(a => a.ForfeitAmount);
                
                // Equality is allowed. With Amount 1000, transferred 300, refunds 500 and forfeits
                // 250, the sum is 1050 and the save is rejected; the message shows an outstanding
                // amount of -50.
                if (TransferredAmount + TotalRefund + TotalForfeit > Amount)
                    throw new UserFriendlyException("Total amount of Transferred Amount, Forfeited Amount and Refund Amount cannot be greater than Outstanding Amount." + Environment.NewLine + Environment.NewLine
                        + "  Deposit Amount         :    " + Amount.ToString("N2") + Environment.NewLine
                        + "- Transferred Amount   :    " + TransferredAmount.ToString("N2") + Environment.NewLine
                        + "- Refunded Amount      :    " + TotalRefund.ToString("N2") + Environment.NewLine
                        + "- Forfeited Amount       :    " + TotalForfeit.ToString("N2") + Environment.NewLine
                        + "_________________________________________" + Environment.NewLine
                        + "  Outstanding Amount  :    " + (Amount - TransferredAmount - TotalRefund - TotalForfeit).ToString("N2"));

                // Cleanup runs on every root save, before any entries are built, even when the
                // date is before the cutoff and no receipt entry follows.
                var doc = this as IAccountDoc;
                GLPostingHelper.CleanUp(Session, doc.Id);

                // Documents dated before the cutoff get no receipt entry. Their refund and forfeit
                // entries below are still built. CutoffDate queries SystemData on each read.
                if (DocDate >= this.CutoffDate)
                {
                    List<IAccountDetailItem> postingItems = new List<IAccountDetailItem>();
                    // Each payment line becomes its own line on its DepositTo account. Its local
                    // amount is recalculated from the header rate and written back: for example,
                    // 200 at rate 4.2 gives 840.
                    if (UseMultiPayment)
                    {
                        foreach (var multiPayment in MultiPayments)
                        {
                            var item = new AccountDetailItem(Id);
                            item.GLAccount = multiPayment.DepositTo;
                            item.Doc = doc;
                            item.Description = doc.Description;
                            item.Project = doc.Project;
                            multiPayment.AmountLocal = multiPayment.Amount * CurrencyRate;
                            item.SetAmount(-multiPayment.Amount, -multiPayment.AmountLocal);
                            postingItems.Add(item);
                        }
                    }
                    else
                    {
                        // Without multi-payment, the whole document amount goes on the single
                        // receiving account, with the same sign the payment lines would have.
                        var item = new AccountDetailItem(Id);
                        item.GLAccount = doc.GLAccount;
                        item.Doc = doc;
                        item.Description = doc.Description;
                        item.Project = doc.Project;
                        item.SetAmount(-doc.TotalAmount, -doc.TotalAmountLocal);
                        postingItems.Add(item);
                    }

                    // The deposit account line carries the full document amount with the opposite
                    // sign, so with Amount 1000 the lines are -1000 on the receiving account and
                    // +1000 on the deposit account. The save rule on MultiPayments keeps the split
                    // lines adding up to the same 1000.
                    var depositItem = new AccountDetailItem(Id);
                    depositItem.GLAccount = Deposit;
                    depositItem.Doc = doc;
                    depositItem.Description = doc.Description;
                    depositItem.Project = doc.Project;
                    depositItem.SetAmount(doc.TotalAmount, doc.TotalAmountLocal);
                    postingItems.Add(depositItem);

                    // This class implements ISupportBankCharges, so this branch always runs here
                    // and the helper's bank charge lines are added.
                    if (doc is ISupportBankCharges)
                    {
                        var bankChargesItems = GLPostingHelper.GetBankChargesPostingItems(Session, doc, (ISupportBankCharges)doc);
                        postingItems.AddRange(bankChargesItems);
                    }

                    // Lines that opt out of group posting are moved out unchanged and removed from
                    // postingItems, so the grouping below cannot merge them.
                    var combinedItems = new List<IAccountDetailItem>();
                    var groupNoPosting = postingItems.OfType<IGroupPosting>().Where(o => !o.GroupPosting).Cast<IAccountDetailItem>().ToArray();
                    foreach (var item in groupNoPosting)
                    {
                        combinedItems.Add(item);
                        postingItems.Remove(item);
                    }

                    // The remaining lines are split by whether their runtime type implements
                    // ITaxableAccountDetailItem. Each group is merged by its own helper.
                    var nonTaxableItems = postingItems.Where(o => !typeof(ITaxableAccountDetailItem).IsAssignableFrom(o.GetType()));
                    var taxableItems = postingItems.Where(o => typeof(ITaxableAccountDetailItem).IsAssignableFrom(o.GetType())).Cast<ITaxableAccountDetailItem>();
                    combinedItems.AddRange(GroupPostingHelper.GroupNonTaxableDetailItems(nonTaxableItems));
                    
                    // The receiving account's description is passed to the taxable grouping; it is
                    // null when no GLAccount is set, as can happen with multi-payment.
                    combinedItems.AddRange(GroupPostingHelper.GroupTaxableDetailItems(doc.GLAccount?.Description, taxableItems));
                    // Transactions are created only when at least one line is left to post.
                    if (combinedItems.Count > 0)
                        GLTransactionHelper.CreateGLTransactions(Session, doc, combinedItems);
                }

                // Refund entries are built on every root save with refunds enabled, whatever the
                // document date, and are posted under this document.
                if (UseRefund)
                {
                    var refundItems = new List<IAccountDetailItem>();
                    foreach (var refund in Refund)
                    {
                        // Refunds on the same date are totalled, so the deposit-account line for
                        // that date carries the combined amount in both document and local
                        // currency, added once with the date's first refund.
                        decimal amount = Refund.Where(a => a.RefundDate == refund.RefundDate).Sum(b => b.RefundAmount);
                        decimal amountLocal = Refund.Where(a => a.RefundDate == refund.RefundDate).Sum(b => b.RefundAmountLocal);
                        var item = new AccountDetailItem(Id);
                        item.GLAccount = Deposit;
                        item.Doc = refund;
                        item.Description = refund.Description;
                        item.SetAmount(-amount, -amountLocal);
                        // Only the first refund of each date, in collection order, adds the
                        // date-total line, so each date appears once on the deposit account. Two
                        // refunds of 100 and 50 on one date give a single -150 line.
                        if (Refund.First(a => a.RefundDate == refund.RefundDate) == refund)
                            refundItems.Add(item);

                        // Each refund still gets its own line, at its own amount, on its PaymentBy
                        // account: +100 and +50 in the example, which together offset the -150.
                        var depositItem = new AccountDetailItem(Id);
                        depositItem.GLAccount = refund.PaymentBy;
                        depositItem.Doc = refund;
                        depositItem.Description = refund.Description;
                        depositItem.SetAmount(refund.RefundAmount, refund.RefundAmountLocal);
                        refundItems.Add(depositItem);
                    }

                    if (refundItems.Count > 0)
                        GLTransactionHelper.CreateGLTransactions(Session, doc, refundItems);
                }

                // Forfeits follow the refund pattern: one date-total line on the deposit account,
                // plus a line per forfeit on its PostToAccount.
                if (UseForfeit)
                {
                    var forfeitItems = new List<IAccountDetailItem>();
                    foreach (var forfeit in Forfeit)
                    {
                        // For example, forfeits of 30 and 20 on one date give one -50 deposit line
                        // and separate +30 and +20 lines.
                        decimal amount = Forfeit.Where(a => a.ForfeitDate == forfeit.ForfeitDate).Sum(b => b.ForfeitAmount);
                        decimal amountLocal = Forfeit.Where(a => a.ForfeitDate == forfeit.ForfeitDate).Sum(b => b.ForfeitAmountLocal);
                        var item = new AccountDetailItem(Id);
                        item.GLAccount = Deposit;
                        item.Doc = forfeit;
                        item.Description = forfeit.Description;
                        item.SetAmount(-amount, -amountLocal);
                        if (Forfeit.First(a => a.ForfeitDate == forfeit.ForfeitDate) == forfeit)
                            forfeitItems.Add(item);

                        var depositItem = new AccountDetailItem(Id);
                        depositItem.GLAccount = forfeit.PostToAccount;
                        depositItem.Doc = forfeit;
                        depositItem.Description = forfeit.Description;
                        depositItem.SetAmount(forfeit.ForfeitAmount, forfeit.ForfeitAmountLocal);
                        forfeitItems.Add(depositItem);
                    }

                    if (forfeitItems.Count > 0)
                        GLTransactionHelper.CreateGLTransactions(Session, doc, forfeitItems);
                }
            }
            // The base save runs after all totals and postings are prepared, and also after the
            // nested or deleting case skipped them.
            base.OnSaving();
        }

        /// <summary>
        /// Deletion is refused once any amount has been transferred. Otherwise the document's GL
        /// postings are cleared and the owned BankCharges object is deleted and detached before the
        /// base deletion.
        /// </summary>
        protected override void OnDeleting()
        {
            if (TransferredAmount > 0)
                throw new UserFriendlyException("Deposit has already been transferred.");
            GLPostingHelper.CleanUp(Session, Id);
            if (_BankCharges != null)
            {
                _BankCharges.Delete();
                _BankCharges = null;
            }
            base.OnDeleting();
        }

        /// <summary>
        /// The base handler runs first. Every branch reacts to the property just set, and
        /// assignments made here can run this method again for another property.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Session.IsNewObject is true until the object has been committed.
            bool isNewObject = Session.IsNewObject(this);

            // For unsaved foreign-currency documents with a real date, the rate is refreshed for
            // the new period. A lookup result of zero or less keeps the current rate.
            if (propertyName == "DocDate")
            {
                if (isNewObject)
                {
                    if (Currency != null && Currency.IsForeign && DocDate != DateTime.MinValue)
                    {
                        var currencyRateByPeriod = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                        if (currencyRateByPeriod > 0) CurrencyRate = currencyRateByPeriod;
                    }

                    if (GLAccount != null)
                    {
                        UpdateDocCodeByGLAccount(BankSetting);
                    }
                }

                // Captures the previous date only on the first change once IsNew is false. The
                // cast assumes oldValue is a DateTime.
                if(!IsNew && DefaultTransactionDate == DateTime.MinValue)
                    DefaultTransactionDate = (DateTime)oldValue;

                // A date before the cutoff forces multi-payment off, matching the appearance rule
                // that locks the checkbox.
                if (DocDate < CutoffDate)
                    UseMultiPayment = false;
            }
            else if (propertyName == "Debtor")
            {
                // Clearing the customer leaves the name, currency and agent unchanged.
                if (Debtor == null) return;
                ReceivedFrom = Debtor.CompanyName;

                // Only new documents take the customer's currency and agent. Assigning Currency
                // runs its own branch first, which sets CurrencyRate, so the bank charges copy the
                // new currency's rate.
                if (IsNew)
                {
                    Currency = Debtor.Currency;
                    SalesPerson = Debtor.SalesPerson;
                    if (BankCharges != null)
                    {
                        BankCharges.Currency = Currency;
                        BankCharges.CurrencyRate = CurrencyRate;
                    }
                }
            }
            else if (propertyName == "Currency")
            {
                // Unlike the DocDate branch, this runs for saved documents too. The period rate is
                // used when positive; otherwise the currency's DefaultPurchaseRate is used.
                if (Currency != null)
                {
                    var currencyRateByPeriod = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, DocDate);
                    if (currencyRateByPeriod <= 0) CurrencyRate = Currency.DefaultPurchaseRate;
                    else CurrencyRate = currencyRateByPeriod;
                }
            }
            else if (propertyName == "GLAccount")
            {
                // The receiving account's currency is applied only while no customer is set, so a
                // customer's currency takes priority. A null account currency becomes the local
                // currency through the Currency setter.
                if (Debtor == null)
                {
                    if (GLAccount != null)
                        Currency = GLAccount.Currency;
                }

                // For new documents with settings for the chosen account, the bank charges account
                // comes from the settings or the default bank charges account. The charge amount
                // is recalculated only when the settings define one, and the document code may be
                // regenerated.
                if (isNewObject && BankSetting != null)
                {
                    if (BankSetting.BankChargesAccount != null)
                        BankChargesAccount = BankSetting.BankChargesAccount;
                    else BankChargesAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, Session);

                    if (!string.IsNullOrEmpty(BankSetting.BankCharges))
                        GetBankChargesAmount();

                    UpdateDocCodeByGLAccount(BankSetting);
                }
            }
            else if (propertyName == "CurrencyRate")
            {
                // A rate change reaches the bank charges only when they use the same currency as
                // the document.
                if (BankCharges != null && BankCharges.Currency != null)
                {
                    if (BankCharges.Currency == Currency)
                        BankCharges.CurrencyRate = CurrencyRate;
                }
            }
        }

        #region Header
        /// <summary>
        /// The lookup offers active or suspended customers that are not group companies. Immediate
        /// posting lets OnChanged fill in the name, currency and agent at once.
        /// </summary>
        [XafDisplayName("Customer")]
        [ModelDefault("LookupProperty", "CompanyCode")]
        [Persistent("DebtorId"), ImmediatePostData()]
        [DataSourceCriteria("([StatusValue] = 'ACTIVE' or [StatusValue] = 'SUSPENDED') And ISNULL(IsGroupCompany, False) = False")]
        [VisibleInListView(false)]
        [RuleRequiredField]
        [LookupEditorMode(LookupEditorMode.Search)]
        [ExcelTemplateMember]
        public Debtors Debtor
        {
            get => fDebtor;
            set => SetPropertyValue(nameof(Debtor), ref fDebtor, value);
        }
        Debtors fDebtor;

        [Size(250)]
        [EditorAlias("PaymentReceiptInfoPropertyEditor")]
        [ExcelTemplateMember]
        public string DebtorName
        {
            get => fDebtorName;
            set => SetPropertyValue(nameof(DebtorName), ref fDebtorName, value);
        }
        string fDebtorName;

        /// <summary>
        /// Has no storage of its own and reads and writes DebtorName. The extra event tells the UI
        /// that ReceivedFrom changed too, because SetPropertyValue on DebtorName raises only
        /// DebtorName.
        /// </summary>
        [PersistentAlias("DebtorName")]
        [Size(250)]
        [XafDisplayName("Receive")]
        [ExcelTemplateMember]
        public string ReceivedFrom
        {
            get => DebtorName;
            set
            {
                DebtorName = value;
                RaisePropertyChangedEvent("ReceivedFrom");
            }
        }

        [Size(250)]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }
        string fDescription;

        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        [VisibleInListView(false)]
        public string Notes
        {
            get => fNotes;
            set => SetPropertyValue(nameof(Notes), ref fNotes, value);
        }
        string fNotes;

        [Persistent("SalesPersonId")]
        [XafDisplayName("Agent")]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public SalesPersons SalesPerson
        {
            get => fSalesPerson;
            set => SetPropertyValue(nameof(SalesPerson), ref fSalesPerson, value);
        }
        SalesPersons fSalesPerson;

        [NonCloneable]
        [RuleRequiredField]
        [RulePostingPeriod]
        [ImmediatePostData()]
        [XafDisplayName("Date")]
        [EditorAlias("DocDatePropertyEditor")]
        [ExcelTemplateMember]
        public DateTime DocDate
        {
            get => fDocDate;
            set => SetPropertyValue(nameof(DocDate), ref fDocDate, value);
        }
        DateTime fDocDate;

        /// <summary>
        /// Uniqueness is enforced both by a database index and by a validation rule. The code can
        /// be generated by date, by GetNextCode, or from the bank account's own receipt numbering.
        /// </summary>
        [Indexed(Unique = true, Name = "UQ__DebtorDeposit__1AB76D000FF747D5")]
        [Size(30)]
        [XafDisplayName("Deposit #")]
        [RuleUniqueValue(CustomMessageTemplate = "Deposit '{DocCode}' already exists.")]
        [AutoDocCode(DateField = nameof(DocDate), TableName = "DebtorDeposits")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable]
        [ImmediatePostData()]
        [ExcelTemplateMember]
        public string DocCode
        {
            get => fDocCode;
            set => SetPropertyValue(nameof(DocCode), ref fDocCode, value);
        }
        string fDocCode;

        [Size(50), XafDisplayName("Cheque/Ref No.")]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get => fReferenceNo;
            set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value);
        }
        string fReferenceNo;

        /// <summary>
        /// Required only while IsBankAccountRequired is true, that is, while multi-payment is off.
        /// </summary>
        [Persistent("GLAccountId"), XafDisplayName("Deposit To")]
        [ModelDefault("LookupProperty", "Description")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)")]
        [RuleRequiredField(TargetCriteria = "IsBankAccountRequired = True")]
        [ExcelTemplateMember]
        [ImmediatePostData()]
        public GLAccount GLAccount
        {
            get => fGLAccount;
            set => SetPropertyValue(nameof(GLAccount), ref fGLAccount, value);
        }
        GLAccount fGLAccount;

        /// <summary>
        /// The lookup is limited to active top-level accounts of one SpecialAccount type.
        /// </summary>
        [XafDisplayName("Deposit Acc")]
        [ModelDefault("LookupProperty", "Description")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 16")]
        [RuleRequiredField()]
        [ExcelTemplateMember]
        [ImmediatePostData()]
        public GLAccount Deposit
        {
            get => fDeposit;
            set => SetPropertyValue(nameof(Deposit), ref fDeposit, value);
        }
        GLAccount fDeposit;

        [Persistent("ProjectId")]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectProject()]
        [ExcelTemplateMember]
        [ImmediatePostData()]
        [VisibleInListView(false)]
        public Project Project
        {
            get => fProject;
            set => SetPropertyValue(nameof(Project), ref fProject, value);
        }
        Project fProject;

        [Persistent("CurrencyId"), RuleRequiredField]
        [ImmediatePostData]
        [Appearance("DisableCurrency", Criteria = "GLAccount Is Null Or (GLAccount.Currency Is Not Null And GLAccount.Currency.IsForeign)", Enabled = false)]
        [ExcelTemplateMember]
        public Currencies Currency
        {
            get => fCurrency;
            // Null is replaced with the first currency whose IsForeign is 0. Currency stays null
            // only if no such record exists.
            set
            {
                if (value == null) value = Session.FindObject<Currencies>(CriteriaOperator.Parse("IsForeign = 0"));
                SetPropertyValue(nameof(Currency), ref fCurrency, value);
            }
        }
        Currencies fCurrency;

        [RuleRequiredField()]
        [SysaVelModule1Member(ModuleValue.ACM)]
        [ModelDefault("DisplayFormat", "N8"), ModelDefault("EditMask", "N8")]
        [ExcelTemplateMember]
        [Appearance("CurrencyRate", Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True", Enabled = false)]
        public decimal CurrencyRate
        {
            get => fCurrencyRate;
            // Negative rates are ignored silently and the old rate is kept; zero is accepted.
            set
            {
                if (value < 0) return;
                SetPropertyValue(nameof(CurrencyRate), ref fCurrencyRate, value);
            }
        }
        decimal fCurrencyRate;

        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [ImmediatePostData()]
        public decimal Amount
        {
            get => fAmount;
            set => SetPropertyValue(nameof(Amount), ref fAmount, value);
        }
        decimal fAmount = 0m;

        [ImmediatePostData()]
        [VisibleInListView(false)]
        [Appearance("AmountLocal", Enabled = false)]
        public decimal AmountLocal
        {
            get => fAmountLocal;
            set => SetPropertyValue(nameof(AmountLocal), ref fAmountLocal, value);
        }
        decimal fAmountLocal = 0m;

        /// <summary>
        /// The backing field is read directly where change notification must be bypassed, as in
        /// OnDeleting and the bank charge properties.
        /// </summary>
        BankCharges _BankCharges;
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        [Aggregated, ExpandObjectMembers(ExpandObjectMembers.Never)]
        public BankCharges BankCharges
        {
            get => _BankCharges;
            set => SetPropertyValue(nameof(BankCharges), ref _BankCharges, value);
        }

        [ModelDefault("LookupProperty", "GLAccountCode")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [NonPersistent, ImmediatePostData()]
        [ExcelTemplateMember]
        public GLAccount BankChargesAccount
        {
            // A non-persistent view of the BankCharges account. It reads as null and ignores
            // writes while the object is saving or loading. Otherwise a write creates the
            // BankCharges object if it is missing.
            get
            {
                if (_BankCharges != null && !IsSaving && !IsLoading)
                    return _BankCharges.GLAccount;
                return null;
            }
            set
            {
                if (!IsSaving && !IsLoading)
                {
                    EnsureBankCharges();
                    _BankCharges.GLAccount = value;
                }
            }
        }

        [NonPersistent, ImmediatePostData()]
        [EditorAlias("BankChargesPropertyEditor")]
        [XafDisplayName("Bank Charges")]
        [ExcelTemplateMember]
        public decimal BankChargesAmount
        {
            // Reads 0 while saving or loading. Unlike the account setter, the setter has no saving
            // or loading guard and always ensures a BankCharges object exists.
            get
            {
                if (_BankCharges != null && !IsSaving && !IsLoading)
                    return _BankCharges.Amount;
                return 0m;
            }
            set
            {
                EnsureBankCharges();
                _BankCharges.Amount = value;
            }
        }

        /// <summary>
        /// The document's receiving account serves as the bank account for bank charges.
        /// </summary>
        GLAccount ISupportBankCharges.BankAccount => GLAccount;

        void ISupportBankCharges.CreateBankCharges()
        {
            CreateBankCharges();
        }

        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public BankAccountSettings BankSetting
        {
            // Runs a new query on every read and returns the first setting for the current
            // account, or null. OnChanged reads it several times per change.
            get
            {
                if (GLAccount != null)
                    return new XPQuery<BankAccountSettings>(Session).Where(o => o.GLAccount == GLAccount).FirstOrDefault();
                return null;
            }
        }

        void EnsureBankCharges()
        {
            if (_BankCharges == null)
            {
                CreateBankCharges();
            }
        }

        /// <summary>
        /// Assigns the backing field directly, so no property change event is raised for
        /// BankCharges.
        /// </summary>
        void CreateBankCharges()
        {
            _BankCharges = new BankCharges(Session, this);
        }

        [VisibleInListView(false), ImmediatePostData]
        [NonCloneable]
        public bool UseRefund
        {
            get => fUseRefund;
            set => SetPropertyValue(nameof(UseRefund), ref fUseRefund, value);
        }
        bool fUseRefund;

        /// <summary>
        /// Aggregated, so refunds belong to this document and are deleted with it. They are
        /// excluded from cloning along with UseRefund.
        /// </summary>
        [Association("DebtorDeposits-ARRefund"), Aggregated]
        [NonCloneable]
        [ExcelTemplateMember]
        public XPCollection<ARRefund> Refund
        {
            get => GetCollection<ARRefund>(nameof(Refund));
        }

        [VisibleInListView(false), ImmediatePostData]
        [NonCloneable]
        public bool UseForfeit
        {
            get => fUseForfeit;
            set => SetPropertyValue(nameof(UseForfeit), ref fUseForfeit, value);
        }
        bool fUseForfeit = false;

        [Association("DebtorDeposits-ARForfeit"), Aggregated]
        [NonCloneable]
        [ExcelTemplateMember]
        public XPCollection<ARForfeit> Forfeit
        {
            get => GetCollection<ARForfeit>(nameof(Forfeit));
        }

        [VisibleInListView(false), ImmediatePostData()]
        public bool UseMultiPayment
        {
            get => fUseMultiPayment;
            set => SetPropertyValue(nameof(UseMultiPayment), ref fUseMultiPayment, value);
        }
        bool fUseMultiPayment;

        /// <summary>
        /// The split payment lines whose sum the class-level rule compares with Amount and which
        /// OnSaving posts one by one.
        /// </summary>
        [Association("DebtorDeposits-MultiPayments"), Aggregated]
        public XPCollection<DebtorDepositPaymentMethod> MultiPayments
        {
            get => GetCollection<DebtorDepositPaymentMethod>(nameof(MultiPayments));
        }

        /// <summary>
        /// Counts toward the over-allocation check in OnSaving and blocks deletion once it is above
        /// zero. It is not changed anywhere in this class.
        /// </summary>
        [VisibleInListView(false), ImmediatePostData]
        [ExcelTemplateMember]
        [NonCloneable]
        public decimal TransferredAmount
        {
            get => fTransferredAmount;
            set => SetPropertyValue(nameof(TransferredAmount), ref fTransferredAmount, value);
        }
        decimal fTransferredAmount = 0m;

        /// <summary>
        /// Not cached; each read queries SystemData again.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Browsable(false)]
        public DateTime CutoffDate
        {
            get => SystemData.GetCutoffDate(Session);
        }

        #region ISupportMultiPayment
        bool ISupportMultiPayment.UseMultiPayment
        {
            get => UseMultiPayment;
            set => UseMultiPayment = value;
        }

        /// <summary>
        /// For multi-payment, the totals due are the document amount and its local equivalent.
        /// </summary>
        decimal ISupportMultiPayment.TotalPayment => Amount;

        decimal ISupportMultiPayment.TotalPaymentLocal => AmountLocal;

        IEnumerable<IPaymentMethod> ISupportMultiPayment.MultiPayments => MultiPayments;

        /// <summary>
        /// When used as a single payment method, the document pays into its own receiving account,
        /// described by the customer name.
        /// </summary>
        GLAccount IPaymentMethod.DepositTo => GLAccount;

        string IPaymentMethod.Description => DebtorName;

        /// <summary>
        /// Feeds the required-field rule on GLAccount: with multi-payment on, the receiving
        /// accounts come from the payment lines instead.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public bool IsBankAccountRequired
        {
            get
            {
                if (this != null && ((ISupportMultiPayment)this).UseMultiPayment)
                    return false;
                return true;
            }
        }
        #endregion
        #endregion

        IBankCharges ISupportBankCharges.BankCharges => BankCharges;

        BankChargesType ISupportBankCharges.ChargesType => BankChargesType.ReceivePayment;

        string IUniqueKey.GetCurrentCode()
        {
            return DocCode;
        }

        void IUniqueKey.GetNextCode()
        {
            // Generates a new code from the class, date and project, replacing the current one.
            DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
        }

        string IUniqueKey.TableName => "DebtorDeposits";
        string IUniqueKey.DocCodeColumnName => "DocCode";
        string IUniqueKey.DocCodePropertyName => "DocCode";

        /// <summary>
        /// Reports no one-cent rounding difference in local currency for this document.
        /// </summary>
        decimal IAccountDoc.TotalLocalOneCentsDiff => 0;
        /// <summary>
        /// The document has no line-item collection; its amounts are on the header.
        /// </summary>
        protected override IList DetailsCollection => null;

        #region Private Methods
        /// <summary>
        /// Get debtor bank charges amount based on defined amount in debtor's bank account setting
        /// </summary>
        private void GetBankChargesAmount()
        {
            // A value ending in "%" is passed to DiscountHelper with the current Amount. Any other
            // value is parsed as a fixed amount, so "5.50" gives 5.50, and text that is not a
            // number makes decimal.Parse throw. With no settings or no value, the charge becomes
            // zero.
            if (BankSetting != null && !string.IsNullOrEmpty(BankSetting.BankCharges))
            {
                if (BankSetting.BankCharges.EndsWith("%"))
                    BankChargesAmount = DiscountHelper.GetDiscountAmount(Amount, BankSetting.BankCharges, DiscountMethod.ByValueAndPercentage);
                else
                    BankChargesAmount = decimal.Parse(BankSetting.BankCharges);
            }
            else
                BankChargesAmount = decimal.Zero;
            // Raised explicitly because BankChargesAmount is non-persistent and its setter writes
            // to the BankCharges object, not to this one.
            RaisePropertyChangedEvent("BankChargesAmount");
        }

        /// <summary>
        /// Only a bank account whose settings enable their own receipt numbering and name a format
        /// changes the code. It then comes from that transaction code, the date and the project
        /// code, and a format id that is not found leaves the code unchanged.
        /// </summary>
        private void UpdateDocCodeByGLAccount(BankAccountSettings bankSetting)
        {
            if (bankSetting != null)
            {
                if (bankSetting.UseOwnOR && bankSetting.FormatORId.HasValue)
                {
                    var ortxn = Session.Query<TransactionCodes>().FirstOrDefault(o => o.Id == bankSetting.FormatORId);
                    if (ortxn != null)
                        DocCode = AutoCodeGenerator.GenerateNextDocCode(ortxn, DocDate, Project?.ProjectCode, null);
                }
            }
        }

        /// <summary>
        /// The only status this document reports is Cancelled.
        /// </summary>
        protected override List<string> GetObjectStatusValues()
        {
            List<string> values = new List<string>();
            if (IsCancelled) values.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            return values;
        }
        #endregion

        #region IGLPostingHistory member
        /// <summary>
        /// Posting history is keyed by the document Id, the same key OnSaving and OnDeleting pass
        /// to the cleanup.
        /// </summary>
        Guid IGLPostingHistory.GetGLPostingDocumentId() => Id;
        #endregion

        #region IAccountDoc
        /// <summary>
        /// Fixed posting attributes: the ARDP journal type, a GL transaction, no department or cost
        /// centre, and totals taken from Amount and AmountLocal.
        /// </summary>
        DRCR IAccountDoc.DRCR => DRCR.DR;
        string IAccountDoc.JournalType => "ARDP";
        TranxType IAccountDoc.TransactionType => TranxType.GL;
        Department IAccountDoc.Department => null;
        CostCentre IAccountDoc.CostCentre => null;
        decimal IAccountDoc.TotalAmount => Amount;
        decimal IAccountDoc.TotalAmountLocal => AmountLocal;
        /// <summary>
        /// No detail items are exposed through this interface; OnSaving builds the posting lines
        /// itself.
        /// </summary>
        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems => null;

        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            OnCollectGLPostingItems(args);
        }

        /// <summary>
        /// The interface call is routed to this empty virtual method, so subclasses can contribute
        /// posting items.
        /// </summary>
        protected virtual void OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
        }
        #endregion

        #region Total
        /// <summary>
        /// Hidden and read-only in the UI. OnSaving recalculates it on every root save, so values
        /// set elsewhere do not survive a save.
        /// </summary>
        [VisibleInLookupListView(false), VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("Total Refund", Enabled = false)]
        public decimal TotalRefund
        {
            get => fTotalRefund;
            set => SetPropertyValue(nameof(TotalRefund), ref fTotalRefund, value);
        }
        decimal fTotalRefund = 0m;

        /// <summary>
        /// Handled like TotalRefund: recalculated from the forfeit lines on save, and zero when
        /// forfeits are off.
        /// </summary>
        [VisibleInLookupListView(false), VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("Total Forfeit", Enabled = false)]
        public decimal TotalForfeit
        {
            get => fTotalForfeit;
            set => SetPropertyValue(nameof(TotalForfeit), ref fTotalForfeit, value);
        }
        decimal fTotalForfeit = 0m;
        #endregion
    }
}
