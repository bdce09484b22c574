/*
 * An accounts-payable payment that keeps three things in step with the document: its knock-off
 * matching against creditor documents, its creditor deposit allocations and its withholding tax
 * checks. The APMatch helper is built lazily from MatchedDetails and is refreshed on load, on save
 * and when the creditor changes. OnChanged pushes date, code and amount changes into it. OnSaving
 * runs the withholding guards, releases matched rows on cancel or bounce, and reconciles
 * CreditorDepositLinks against each deposit's TransferredAmount. After base saving it rebuilds the
 * GL postings when a deposit is used, and OnDeleting reverses the same deposit amounts.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace PelriNo.BO.AP
{
    // Every total derives from Amount through the calculated members. The tax total is TotalAmount
    // * 0, so the tax-exclusive, subtotal and net amounts all equal TotalAmount. Each local value
    // multiplies by CurrencyRate, so 100 at rate 4.2 gives 420. The HasDeposit appearance locks
    // Amount, Creditor and GLAccount once a deposit is linked.
    [DefaultClassOptions]
    [Appearance("ShowforJompay", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show, Criteria = "PaymentMethodValue != 'JOMPAY'", TargetItems = "PaymentBillerCode;PaymentReference1;PaymentReference2", Context = "DetailView")]
    [Appearance("HasDeposit_True", Enabled = false, Criteria = "HasDeposit = True", TargetItems = "Amount;Creditor;GLAccount")]
    [CalculatedMember("TotalAmount", typeof(CurrencyCalculator), "Amount")]
    [CalculatedMember("TotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxExclusiveTotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("SubtotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("SubtotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxTotalAmount", typeof(CurrencyCalculator), "TotalAmount * 0")]
    [CalculatedMember("TaxTotalAmountLocal", typeof(CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
    [CalculatedMember("NetTotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("NetTotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [VisibleInReports]
    [XafDisplayName("Pay Bills")]
    [Persistent("Payments")]
    [NavigationItem("AP")]
    [SysaVelModule(ModuleValue.APManager)]
    [SysaVelStarterPackModule("")]
    [ManagerPermissions("Navigate;Read")]
    [PurchasePermissions]
    [ModelDefault("IsCloneable", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [OnlineVideo(typeof(APPayment))]
    public class APPayment : Payment, IAdvancePayment, IPayment, IKnockoffObject, IGLPostingFromAccount, IAPKnockoffPayment, IKnockoffPayment, IAuditDataItemCreated, IWTaxDate
    {
        // Marks the creditor as required for this document type.
        public APPayment(Session session) : base(session)
        {
            IsCreditorRequired = true;
        }
        // Clears the PaymentReceiptInfo inherited from Payment and starts WTaxDate at the document
        // date. Later DocDate changes keep WTaxDate in step through OnChanged.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            PaymentReceiptInfo = null;
            WTaxDate = DocDate;
        }

        // Working list of deposit allocations edited on the payment. OnSaving reconciles each
        // entry with the CreditorDepositLink rows stored for this payment, then empties the list
        // after GL posting.
        private List<CreditorDepositLink> _CreditorDepositLinks = new List<CreditorDepositLink>();
        public List<CreditorDepositLink> CreditorDepositLinks
        {
            get { return _CreditorDepositLinks; }
            set { SetPropertyValue("CreditorDepositLinks", ref _CreditorDepositLinks, value); }
        }

        private bool _HasDeposit = false;
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool HasDeposit
        {
            get
            {
                // Reports false whenever the CreditorDeposits module is off. Every deposit branch
                // that tests HasDeposit alone is then skipped, even if the stored flag is true.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.CreditorDeposits))
                    return _HasDeposit;
                else
                    return false;
            }
            set
            {
                SetPropertyValue("HasDeposit", ref _HasDeposit, value);
            }
        }
        // Alias of TotalAmount: reading returns it and writing sets it. Writing also raises a
        // change for Amount itself, so views bound to Amount refresh too.
        [PersistentAlias("TotalAmount")]
        [ExcelTemplateMember]
        [EditorAlias("SysaVelPayAllEditor")]
        public decimal Amount
        {
            get
            {
                return TotalAmount;
            }
            set
            {
                TotalAmount = value;
                RaisePropertyChangedEvent("Amount");
            }
        }

        // Refreshes the knock-off helper only if it was already built, so saving or loading never
        // creates one just to refresh it.
        protected override void OnSaved()
        {
            if(_APMatch != null)
            {
                _APMatch.RefreshData();
            }
            base.OnSaved();
        }

        protected override void OnLoaded()
        {
            if (_APMatch != null)
            {
                _APMatch.RefreshData();
            }
            base.OnLoaded();
        }

        // Removes dependent rows before the base delete: matched data keyed by PaymentId and
        // payment details keyed by Payment. When deposits are involved, each stored link gives its
        // DepositAmount back to the deposit's TransferredAmount before the links are deleted. For
        // example, 500 transferred with a 200 link leaves 300.
        protected override void OnDeleting()
        {
            var matched = new XPCollection<APMatchedData>(Session, new BinaryOperator("PaymentId", this.Id));
            Session.Delete(matched);
            var PDetails = new XPCollection<PaymentDetail>(Session, new BinaryOperator("Payment", this.Id));
            Session.Delete(PDetails);
            if ((HasDeposit || CreditorDepositLinks.Count() > 0))
            {
                var depositLinks = new XPCollection<CreditorDepositLink>(this.Session, new BinaryOperator("APPayment", Id));
                foreach (var deposit in depositLinks)
                {
                    // Each link's deposit must exist, because the lookup result is used directly.
                    var deposits = Session.Query<CreditorDeposits>().Where(a => a.Id == deposit.Deposit.Id).FirstOrDefault();
                    deposits.TransferredAmount -= deposit.DepositAmount;
                }
                Session.Delete(depositLinks);
                HasDeposit = false;         
            }
            base.OnDeleting();
        }

        protected override void OnSaving()
        {
            // All of the saving logic is skipped when the payment is being saved as part of its
            // own deletion.
            if (!Session.IsObjectMarkedDeleted(this))
            {
                // The withholding guards apply only with the Tax module on and country code "PH".
                // Each guard sets IsError2307Error and then throws, which aborts the save.
                if (PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(PelriNo.Sys.ModuleValue2.Tax) && PelriNo.Sys.GlobalData.CountryCode == "PH")
                {
                    if (this.TotalWtaxAmount > 0 && !this.Session.IsObjectMarkedDeleted(this) && this.PaymentMethodValue != "NON-CASH")
                    {
                        // With a positive TotalWtaxAmount and a method other than NON-CASH, the
                        // receipt type must be Both. A different receipt type with 50 withheld
                        // fails here.
                        if (this.ReceiptType != ReceiptType2307.Both && this.TotalWtaxAmount != 0)
                        {
                            IsError2307Error = true;
                            throw new Exception("Cannot save AP Payment.\n Please select 'Both' in Receipt Type to save AP Payment.");
                        }
                        // Withholding above the payment fails: Amount 100 with TotalWtaxAmount 120
                        // throws.
                        if (this.TotalWtaxAmount > this.Amount && this.TotalWtaxAmount > 0)
                        {
                            IsError2307Error = true;
                            throw new Exception("Invalid saving of Payment.\n Please enter a higher Payment Amount.");
                        }
                    }
                }
                // Matching and deposit bookkeeping run only when ObjectSpaceHelper.IsRoot holds
                // for this payment.
                if (ObjectSpaceHelper.IsRoot(this))
                {
                    // A cancelled or bounced payment releases every knock-off. Items are cleared
                    // in the helper and stored matched rows are deleted. Unsaved APMatchedData
                    // objects for this payment, still pending in the session, are deleted too,
                    // because the query of stored rows would miss them.
                    if (IsCancelled || IsBouncedCheque)
                    {
                        foreach (var item in APMatch.KnockoffItems)
                            item.ClearMatch();
                        var matched = new XPCollection<APMatchedData>(Session, new BinaryOperator("PaymentId", this.Id));
                        // Under country code PH, a cancellation also flags each matched row as
                        // cancelled before it is deleted. Bounced cheques are not flagged.
                        if (GlobalData.CountryCode == "PH" && IsCancelled)
                        {
                            foreach (var m in matched)
                                m.IsCancelled = IsCancelled;
                        }
                        Session.Delete(matched);
                        var Unmatched = Session.GetObjectsToSave().OfType<APMatchedData>();
                        foreach (var Un in Unmatched.ToList())
                        {
                            if (Un.PaymentId == this.Id)
                            {
                                if (GlobalData.CountryCode == "PH" && IsCancelled)
                                    Un.IsCancelled = IsCancelled;
                                Session.Delete(Un);
                            }
                        }
                    }
                    else
                    {
                        // Otherwise only matched rows with a positive Payment are touched, and
                        // each takes the payment's post-dated cheque flag. QueryInTransaction
                        // includes changes made in this session that are not yet committed.
                        APMatchedData[] Matches = Session.QueryInTransaction<APMatchedData>().Where(o => o.PaymentId == this.Id && o.Payment > 0).ToArray();
                        foreach (APMatchedData dt in Matches)
                        {
                            dt.IsPostDatedCheque = this.IsPostDatedCheque;
                        }
                    }
                    // The payment is copied to the base payment only when a creditor is set.
                    if (this.Creditor != null)
                    {
                        InheritanceHelper.PostAPPaymentToPayment(this);
                    }
                    // The condition holds whenever HasDeposit is true or the edit list has
                    // entries.
                    if (HasDeposit || (!HasDeposit && CreditorDepositLinks.Count() > 0))
                    {
                        // Cancelling gives every stored link's amount back to its deposit, deletes
                        // the links and empties the edit list, so HasDeposit ends false.
                        if (this.IsCancelled)
                        {
                            var depositLinks = new XPCollection<CreditorDepositLink>(this.Session, new BinaryOperator("APPayment", Id));
                            foreach (var deposit in depositLinks)
                            {
                                var deposits = Session.Query<CreditorDeposits>().Where(a => a.Id == deposit.Deposit.Id).FirstOrDefault();
                                deposits.TransferredAmount -= deposit.DepositAmount;
                            }
                            CreditorDepositLinks = new List<CreditorDepositLink>();
                            Session.Delete(depositLinks);
                            HasDeposit = false;
                        }
                        else
                        {
                            // Each edited entry is paired with the stored link for the same
                            // deposit and this payment. SingleOrDefault throws if more than one
                            // such link exists.
                            if (CreditorDepositLinks.Count() > 0)
                            {
                                foreach (var dtl in CreditorDepositLinks)
                                {
                                    var depositLinks = Session.Query<CreditorDepositLink>().Where(o => o.Deposit.Id == dtl.Deposit.Id && (o.APPayment != null && o.APPayment.Id == Id)).SingleOrDefault();
                                    // When no stored link exists, one is created only for a
                                    // positive amount, and that amount is added to the deposit's
                                    // TransferredAmount. For example, 300 transferred plus 150
                                    // gives 450.
                                    if (depositLinks == null)
                                    {
                                        if (dtl.DepositAmount > 0)
                                        {
                                            depositLinks = new CreditorDepositLink(Session);                              
                                            depositLinks.APPayment = this;
                                            depositLinks.Deposit = Session.Query<CreditorDeposits>().Where(a => a.Id == dtl.Deposit.Id).FirstOrDefault();
                                            depositLinks.DepositAmount = dtl.DepositAmount;
                                            depositLinks.DepositAmountLocal = dtl.DepositAmountLocal;
                                            depositLinks.Deposit.TransferredAmount += depositLinks.DepositAmount;
                                        }
                                    }
                                    else
                                    {
                                        if (dtl.DepositAmount == 0 && depositLinks.APPayment == null) //new payment
                                        {
                                            depositLinks.Deposit.TransferredAmount -= depositLinks.DepositAmount;
                                            depositLinks.Delete();
                                        }
                                        else if (dtl.DepositAmount == 0 && depositLinks.APPayment != null) //after saved with existing deposit
                                        {
                                            depositLinks.APPayment = null;
                                            depositLinks.Deposit.TransferredAmount -= depositLinks.DepositAmount;
                                            depositLinks.DepositAmount = dtl.DepositAmount;
                                            depositLinks.DepositAmountLocal = dtl.DepositAmountLocal;
                                        }
                                        else
                                        {
                                            // A non-zero amount swaps the old amount for the new
                                            // one. With 450 transferred, an old 150 and a new 100,
                                            // the deposit becomes 400.
                                            depositLinks.Deposit.TransferredAmount -= depositLinks.DepositAmount;
                                            depositLinks.APPayment = this;
                                            depositLinks.DepositAmount = dtl.DepositAmount;
                                            depositLinks.DepositAmountLocal = dtl.DepositAmountLocal;
                                            depositLinks.Deposit.TransferredAmount += depositLinks.DepositAmount;
                                        }
                                    }
                                }
                                // HasDeposit is recomputed from the edit list and is true only if
                                // some entry has a positive amount.
                                HasDeposit = CreditorDepositLinks.Where(a => a.DepositAmount > 0).Count() > 0;
                            }
                        }
                    }

                    // TransferredDeposit mirrors the deposit flag after reconciliation, and also
                    // after a cancellation cleared it.
                    TransferredDeposit = HasDeposit;
                }
                // Base saving runs before the deposit GL reposting. It also runs for saves where
                // the root check failed.
                base.OnSaving();
                // With a deposit, the GL postings for this document are cleaned up and rebuilt.
                // Each link becomes one line to its deposit's GL account with negated amounts, and
                // the document's own Details lines follow.
                if (HasDeposit)
                {
                    IAccountDoc doc = this;
                    GLPostingHelper.CleanUp(Session, doc.Id);
                    var gls = new List<IAccountDetailItem>();
                    // When the edit list is empty, for example on a later save after it was reset,
                    // the stored links for this payment are loaded instead.
                    if (CreditorDepositLinks.Count() == 0)
                        CreditorDepositLinks = Session.Query<CreditorDepositLink>().Where(a => a.APPayment.Id == Id).ToList();
                    if (CreditorDepositLinks.Count() > 0)
                    {
                        foreach (var dtl in CreditorDepositLinks)
                        {
                            AccountDetailItem dtls = new AccountDetailItem(Id)
                            {
                                GLAccount = Session.Query<CreditorDeposits>().Where(a => a.Id == dtl.Deposit.Id).FirstOrDefault().Deposit,
                                Doc = doc
                            };
                            dtls.SetAmount(-dtl.DepositAmount, -dtl.DepositAmountLocal);
                            // Contains uses AccountDetailItem equality to skip a line already in
                            // the list.
                            if (!gls.Contains(dtls))
                                gls.Add(dtls);
                        }

                        gls.AddRange(Details);
                        if (gls.Count > 0)
                            GLTransactionHelper.CreateGLTransactions(Session, doc, gls);
                        // The edit list is emptied after posting, so the next save reloads the
                        // links from the database.
                        CreditorDepositLinks = new List<CreditorDepositLink>();
                    }
                }
            }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Reacts only to named changes made outside of loading, so fetching from the database
            // triggers no rematching.
            if (!string.IsNullOrEmpty(propertyName) && !Session.IsObjectFetching(this))
            {
                if (propertyName == "NetTotalAmountLocal")
                {
                    // A new local net total reruns matching for all items and refreshes the
                    // unmatched amount shown.
                    APMatch.RematchAll();
                    RaisePropertyChangedEvent("UnmatchAmount");
                }
                else if (propertyName == "DocDate")
                {
                    // WTaxDate follows the new date. For a saved foreign-currency payment, matched
                    // rows whose local payment differs from the local pay-for amount take the new
                    // date as their forex posting date, and then the helper resyncs. Any exception
                    // in this block still ends in a resync.
                    WTaxDate = DocDate;
                    try
                    {
                        if (!Session.IsNewObject(this))
                        {
                            if (Currency != null && Currency.IsForeign)
                            {
                                var Matches = Session.QueryInTransaction<APMatchedData>().Where(o => o.PaymentId == this.Id && o.PaymentLocal != o.PayForAmountLocal).ToArray();
                                foreach (APMatchedData dt in Matches)
                                {
                                    dt.ForexPostingDate = DocDate;
                                }
                                APMatch.SyncMatchedData();
                            }
                        }
                    }
                    catch
                    {
                        APMatch.SyncMatchedData();
                    }
                }
                else if (propertyName == "Creditor" || propertyName == "PaymentMethodValue")
                {
                    // Choosing a creditor copies its payment method. Reference-2 is copied from
                    // the creditor only for JOMPAY and is blanked otherwise or when there is no
                    // creditor.
                    if (Creditor != null)
                    {
                        if(propertyName == "Creditor")
                            PaymentMethod = Creditor.PaymentMethod;
                        if (PaymentMethodValue == "JOMPAY")
                            PaymentReference2 = Creditor.PaymentReference2;
                        else
                            PaymentReference2 = string.Empty;
                    }
                    else
                        PaymentReference2 = string.Empty;
                }
                else if (propertyName == "UseMultiPayment")
                {
                    // Switching multi-payment on or off resets the receiving account.
                    ResetReceiveAccount();
                }

                // When the helper exists, changes to Id, DocCode and DocDate resync its data, and
                // a creditor change reloads it.
                if (_APMatch != null)
                {
                    if (propertyName == "Id" || propertyName == "DocCode" || propertyName == "DocDate")
                    {
                        _APMatch.SyncMatchedData();
                    }
                    else if (propertyName == "Creditor")
                    {
                        _APMatch.RefreshData();
                    }
                }
                
            }
        }

        // With multi-payment on, the single receiving account is dropped and any bank-charges
        // object is deleted from the session. With it off, the account goes back to the default
        // interface account of type CashFromCashPurchase, and bank charges take the payment's
        // currency and rate.
        private void ResetReceiveAccount()
        {
            if (UseMultiPayment)
            {
                GLAccount = null;
                if (BankCharges != null)
                    Session.Delete(BankCharges);
                BankCharges = null;
            }
            else
            {
                GLAccount = Maint.DefaultInterfaceAccounts.GetDIA(DIAType.CashFromCashPurchase, Session);
                if (BankCharges != null)
                {
                    BankCharges.Currency = Currency;
                    BankCharges.CurrencyRate = CurrencyRate;
                }
            }
        }

        private APKnockoff _APMatch;
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [EditorAlias("DetailProperty")]
        public APKnockoff APMatch
        {
            // Built on first use from MatchedDetails and filled once by RefreshData. The helper is
            // non-persistent, so each loaded instance builds its own.
            get
            {
                if (_APMatch == null)
                {
                    _APMatch = new APKnockoff(this, MatchedDetails);
                    _APMatch.RefreshData();
                }
                return _APMatch;
            }
        }

        // MatchedAmount sums Payment over MatchedDetails, and UnmatchAmount is NetTotalAmount
        // minus it. For example, 1000 net with 600 matched gives 400.
        protected decimal MatchedAmount => MatchedDetails.Sum(o => o.Payment);
        private decimal _UnmatchAmount;
        [VisibleInListView(false)]
        [CalculatedValue(typeof(CurrencyCalculator), "NetTotalAmount - MatchedAmount", Dependencies = "NetTotalAmount")]
        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("Unmatched Amount")]
        public decimal UnmatchAmount
        {
            get { return _UnmatchAmount; }
            set { SetPropertyValue("UnmatchAmount", ref _UnmatchAmount, value); }
        }

        // Read-only in the UI. The PH withholding guards in OnSaving compare it with Amount and
        // the receipt type.
        private decimal _TotalWtaxAmount;
        [SysaVelModule2Member(ModuleValue2.Tax)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        [ModelDefault("AllowEdit", "false")]
        public decimal TotalWtaxAmount
        {
            get { return _TotalWtaxAmount; }
            set { SetPropertyValue("TotalWtaxAmount", ref _TotalWtaxAmount, value); }
        }

        private ReceiptType2307 _ReceiptType;
        [SysaVelModule2Member(ModuleValue2.Tax)]
        [VisibleInListView(false)]
        public ReceiptType2307 ReceiptType
        {
            get { return _ReceiptType; }
            set { SetPropertyValue("ReceiptType", ref _ReceiptType, value); }
        }

        // Set just before a withholding guard throws, so callers can tell that kind of failure
        // apart. Nothing in this class clears it.
        [NonPersistent, Browsable(false)]
        public bool IsError2307Error { get; set; }

        // Aggregated object stored under the column ImportedServiceMatchedId. NonCloneable keeps
        // it out of copies.
        private ImportedServiceMatched _ImportedServiceMatched;
        [Persistent("ImportedServiceMatchedId")]
        [Aggregated]
        [NonCloneable]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public ImportedServiceMatched ImportedServiceMatched
        {
            get => _ImportedServiceMatched;
            set => SetPropertyValue("ImportedServiceMatched", ref _ImportedServiceMatched, value);
        }

        // Text form of PaymentMethod, or null when no method is set. The class compares it with
        // JOMPAY and NON-CASH.
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule2Member(ModuleValue2.MaybankPaymentMethod)]
        public string PaymentMethodValue => PaymentMethod?.ToString();

        private Maybank2ePaymentMethod _PaymentMethod;
        [Persistent("Maybank2ePaymentMethodId")]
        [SysaVelModule2Member(ModuleValue2.MaybankPaymentMethod)]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public Maybank2ePaymentMethod PaymentMethod
        {
            get { return _PaymentMethod; }
            set { SetPropertyValue("PaymentMethod", ref _PaymentMethod, value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule2Member(ModuleValue2.MaybankPaymentMethod)]
        public bool IsPaymentIssued
        {
            // Delayed property whose value loads only on first access.
            get => GetDelayedPropertyValue<bool>("IsPaymentIssued");
            set => SetDelayedPropertyValue<bool>("IsPaymentIssued", value);
        }

        [SysaVelModule2Member(ModuleValue2.MaybankPaymentMethod)]
        [XafDisplayName("Biller Code")]
        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        public string PaymentBillerCode
        {
            // The biller code comes live from the creditor for JOMPAY and is empty otherwise;
            // nothing is stored on the payment.
            get
            {
                if (Creditor != null)
                {
                    if (PaymentMethodValue == "JOMPAY")
                        return Creditor.PaymentBillerCode;
                }
                return string.Empty;
            }
        }

        [SysaVelModule2Member(ModuleValue2.MaybankPaymentMethod)]
        [XafDisplayName("Reference-1")]
        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        public string PaymentReference1
        {
            // Reference-1 follows the same rule as the biller code and is never stored.
            get
            {
                if (Creditor != null)
                {
                    if (PaymentMethodValue == "JOMPAY")
                        return Creditor.PaymentReference1;
                }
                return string.Empty;
            }
        }

        // Unlike the two values above, Reference-2 is stored as a delayed property and filled from
        // the creditor in OnChanged. It is kept out of clones.
        [SysaVelModule2Member(ModuleValue2.MaybankPaymentMethod)]
        [XafDisplayName("Reference-2")]
        [NonCloneable]
        public string PaymentReference2
        {
            get => GetDelayedPropertyValue<string>("PaymentReference2");
            set => SetDelayedPropertyValue<string>("PaymentReference2", value);
        }

        // The posting source is the creditor's GL account, falling back to the payment's own
        // GLAccount when there is no creditor.
        GLAccount IGLPostingFromAccount.FromAccount
        {
            get
            {
                if (Creditor != null)
                    return Creditor.GLAccount;
                else
                    return GLAccount;
            }
        }
        // The knock-off account has no fallback and is null when there is no creditor.
        GLAccount IKnockoffObject.KnockoffAccount
        {
            get
            {
                if (Creditor != null)
                    return Creditor.GLAccount;
                else
                    return null;
            }
        }
        Guid IKnockoffObject.KnockoffRefId => Id;
        IAccountDoc IKnockoffObject.Doc => this;
        // Knock-off amounts are net of withholding: a total of 1000 with 20 WTax gives 980, and
        // the local amount is worked the same way.
        decimal IKnockoffObject.Amount => TotalAmount - WTaxTotalAmount;
        decimal IKnockoffObject.AmountLocal => TotalAmountLocal - WTaxTotalAmountLocal;

        // A total set through this interface goes through Amount, so the change event for Amount
        // fires.
        void IAdvancePayment.SetTotal(decimal total)
        {
            this.Amount = total;
        }

        // Warning rule that is false, and so shows its message, when a cancelled payment still has
        // a knock-off item with a positive payment. It is true in every other case.
        [RuleFromBoolProperty(CustomMessageTemplate = "Payment is already knocked-off. Cancel this payment will clear all knock-off items", ResultType = ValidationResultType.Warning)]
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsCancelMatched
        {
            get
            {
                if (IsCancelled)
                {
                    var matched = APMatch.KnockoffItems.Where(o => o.Payment > 0).FirstOrDefault();
                    return matched == null;
                }
                return true;
            }
        }

        // Same check as IsCancelMatched, but for a payment marked as a bounced cheque.
        [RuleFromBoolProperty(CustomMessageTemplate = "Payment is already knocked-off. Set as bounced cheque will clear all knock-off items", ResultType = ValidationResultType.Warning)]
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsBouncedChequeMatched
        {
            get
            {
                if (IsBouncedCheque)
                {
                    var matched = APMatch.KnockoffItems.Where(o => o.Payment > 0).FirstOrDefault();
                    return matched == null;
                }
                return true;
            }
        }

        private string earlyInvList;
        [RuleFromBoolProperty(CustomMessageTemplate = "Time of supply for imported service is the earlier of payment date or invoice's posting date. Tax Posting for {earlyInvList} must be done within the document(s).", ResultType = ValidationResultType.Error)]
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsPaymentDateEarlierThanInvDate
        {
            get
            {
                // For an imported-service payment, lists matched items dated before the payment
                // date. The document's PostingDate is used when it has one, otherwise PayForDate.
                // The distinct codes fill earlyInvList for the message, and any hit fails the
                // rule.
                if (IsImportedServicePayment && !IsCancelled)
                {
                    List<KnockoffDetailItem> list = APMatch.KnockoffItems.Where(o => o.Payment > 0 && ((o.PayFor.Doc is IPostingDate && (o.PayFor.Doc as IPostingDate).PostingDate < this.DocDate) || (!(o.PayFor.Doc is IPostingDate) && o.PayForDate < DocDate)))
                        .ToList();
                    earlyInvList = string.Join(", ", list.Select(o => o.PayForCode).Distinct().ToList());
                    if (list == null || list.Count == 0)
                        return true;
                    else
                        return false;
                }
                return true;
            }
        }

        private string laterInvList;
        [RuleFromBoolProperty(CustomMessageTemplate = "Time of supply for imported service is the earlier of payment date or invoice's posting date. Tax Posting for {laterInvList} must be done in this payment. You need to undo the tax posting from each document(s).", ResultType = ValidationResultType.Error)]
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsInvDateEarlierThanPaymentDate
        {
            get
            {
                // The reverse check for other payments: it lists items dated after the payment
                // date whose document has already posted imported-service tax. A null PayForDate
                // counts as the minimum date, so it never matches.
                if (!IsImportedServicePayment && !IsCancelled)
                {
                    List<KnockoffDetailItem> list = APMatch.KnockoffItems.Where(o => o.Payment > 0 && ((o.PayFor.Doc is IPostingDate && (o.PayFor.Doc as IPostingDate).PostingDate > this.DocDate) || (!(o.PayFor.Doc is IPostingDate) && (o.PayForDate ?? DateTime.MinValue) > DocDate))
                        && (o.PayFor.Doc is IImportedService && (o.PayFor.Doc as IImportedService).IsImportedServicePosted))
                        .ToList();
                    laterInvList = string.Join(", ", list.Select(o => o.PayForCode).Distinct().ToList());
                    if (list == null || list.Count == 0)
                        return true;
                    else
                        return false;
                }
                return true;
            }
        }

        private string nonDeclareInvList;
        [RuleFromBoolProperty(CustomMessageTemplate = "Tax Posting for {nonDeclareInvList} is not yet generated. Please declare the GST - Imported Service", ResultType = ValidationResultType.Error)]
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsNonDeclareImportedServiceTax
        {
            get
            {
                // Fails when a matched item's imported-service document has
                // TaxClass.ImportedServices lines but its tax is not yet posted. The codes fill
                // nonDeclareInvList.
                if (!IsImportedServicePayment && !IsCancelled)
                {
                    List<KnockoffDetailItem> list = APMatch.KnockoffItems.Where(o => o.Payment > 0 && ((o.PayFor.Doc is IImportedService && !(o.PayFor.Doc as IImportedService).IsImportedServicePosted)
                        && (o.PayFor.Doc as IImportedService).DetailItems.Where(d=>d.TaxClass == TaxClass.ImportedServices).Count()>0))
                        .ToList();
                    nonDeclareInvList = string.Join(", ", list.Select(o => o.PayForCode).Distinct().ToList());
                    if (list == null || list.Count == 0)
                        return true;
                    else
                        return false;
                }
                return true;
            }
        }

        [RuleFromBoolProperty(CustomMessageTemplate = "Amount is less than total WTax Amount.", ResultType = ValidationResultType.Error)]
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsAmountSmallerThanWTax
        {
            get
            {
                // With the Tax module on and country code PH, a positive uncancelled Amount must
                // cover the summed PayForWTaxAmount of the matched items. Amount 100 with 120
                // withheld fails.
                if (PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(PelriNo.Sys.ModuleValue2.Tax) && PelriNo.Sys.GlobalData.CountryCode == "PH")
                {
                    if (!IsCancelled && Amount > 0)
                    {
                        var WTaxTotal = APMatch.KnockoffItems.Where(o => o.Payment > 0).Sum(m => m.PayForWTaxAmount);
                        return Amount >= WTaxTotal;
                    }
                }
                return true;
            }
        }

        // Shared payment code sees the same lazily built APMatch as its knock-off.
        Knockoff IKnockoffPayment.KnockoffObj => APMatch;

        // Audit entries for the Details member are cancelled, so changes to those lines are not
        // logged.
        void IAuditDataItemCreated.OnAuditDataItemCreated(AuditDataItemCreatedEventArgs e)
        {
            if (e.Item.MemberInfo?.Name == "Details")
                e.Cancel = true;
        }
        // Backing field of WTaxDate. It is stored as a date-only column, checked by the posting
        // period rule, kept in step with DocDate and not copied on clone.
        private DateTime _WTaxDate;

        [DbType("date")]
        [ValidationRules.RulePostingPeriodAttribute]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [ExcelTemplateMember]
        [SysaVelMultipleModuleMember(ModuleValue2.Tax, ModuleValue2.WTaxTransfer)]
        public DateTime WTaxDate
        {
            get
            {
                return _WTaxDate;
            }
            set
            {
                SetPropertyValue("WTaxDate", ref _WTaxDate, value);
            }
        }
    }
}
