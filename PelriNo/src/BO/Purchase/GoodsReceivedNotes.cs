/*
 * Models a goods received note as a persistent XPO business object: a header with supplier,
 * address, delivery and reference fields that owns an aggregated collection of detail lines and an
 * aggregated collection of approval records. Header edits flow through OnChanged, which copies tax
 * mode to every line, fills currency, purchaser, term and exchange rate from the creditor, and
 * keeps DueDate in step with Term. On save, OnSaving assigns a document code when none is set,
 * enforces the supplier requirement and, with the accrued AP module on, builds one GL line per
 * accrued purchase account plus a contra line before the base save runs. The explicit interface
 * members expose the same header and detail data to GL posting, stock, inventory transfer,
 * approval, recurring and unique-code logic, so most of them return the detail collection or the
 * code and date fields under another name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Utils;
using System.Drawing;
using System.Windows.Forms;
using PelriNo.BO.AP;
using PelriNo.BO.BillingApprovalControl;
using PelriNo.BO.GL;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.SerialNumber;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Exceptions;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Localization;
using PelriNo.Sys;
using PelriNo.BO.Others;
using PelriNo.Sys.Security;
using DevExpress.ExpressApp.DC;
using PelriNo.Attributes;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Purchase
{
    // The Appearance rules grey out and lock the form once HasApproved is true or
    // AllowModifyTransferredTransaction is false, and lock Creditor once any line has a transfer
    // link or a transferred quantity. The RuleCriteria rejects a save with an error whenever any
    // detail line has Transferred above zero. The CopyMemberAlias pairs map header fields to the
    // P_-prefixed names used when copying data between documents, and the list view filters
    // compare GoodsReceivedNoteDate against local-date ranges.
    [PelriNo.Sys.SysaVelStarterPackPlusModule]
    [SysaVelModule(ModuleValue.GoodsReceivedNote)]
    [NavigationItem("Purchases")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Goods Received Notes")]
    [ImageName("BO_Order_Item")]
    [Appearance("HasApproved", TargetItems = "*;GoodsReceivedNoteApprovalsCollection;Notes", Criteria = "HasApproved = true", Enabled = false)]
    [Appearance("HasApproved_Action", TargetItems = "PurchaseTransfer;PurchasePartialTransfer", Criteria = "HasApproved = true", Enabled = false, AppearanceItemType = "Action")]
    [Appearance("Disable_Creditor_Transferred", Criteria = "GoodsReceivedNoteDetailsCollection[Not IsNull(TransferLink) Or Transferred > 0].Count() > 0 And Not IsNull(Creditor)", FontColor = "Gray", Context = "DetailView;ListView", TargetItems = "Creditor", Enabled = false)]
    [Appearance("GoodsReceivedNote_NotAllowEditTransferred", Criteria = "AllowModifyTransferredTransaction = False", TargetItems = "*;GoodsReceivedNoteDetailsCollection", FontColor = "Gray", Enabled = false)]
    [PelriNo.Attributes.OnlineVideo(typeof(GoodsReceivedNotes))]
    [XafDefaultProperty("GoodsReceivedNoteCode")]
    [RuleCriteria(DefaultContexts.Save, "GoodsReceivedNoteDetailsCollection[Transferred > 0].Count() == 0", CustomMessageTemplate = "{GoodsReceivedNoteCode} has been transferred.", ResultType = ValidationResultType.Error)]
    [DefaultClassOptions]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [FriendlyKeyProperty("GoodsReceivedNoteCode")]
    [PelriNo.Attributes.UserDefaultValue("CostCentre", "CostCentre")]
    [PelriNo.Attributes.UserDefaultValue("Purchaser", "Purchaser")]
    [CopyMemberAlias("Address1", "P_Address1")]
    [CopyMemberAlias("Address2", "P_Address2")]
    [CopyMemberAlias("Address3", "P_Address3")]
    [CopyMemberAlias("Address4", "P_Address4")]
    [CopyMemberAlias("Phone", "P_Phone")]
    [CopyMemberAlias("Fax", "P_Fax")]
    [CopyMemberAlias("DeliverAddress1", "P_DOAddress1")]
    [CopyMemberAlias("DeliverAddress2", "P_DOAddress2")]
    [CopyMemberAlias("DeliverAddress3", "P_DOAddress3")]
    [CopyMemberAlias("DeliverAddress4", "P_DOAddress4")]
    [CopyMemberAlias("DeliverPhone", "P_DOPhone")]
    [CopyMemberAlias("DeliverFax", "P_DOFax")]
    [CopyMemberAlias("DeliverContact", "P_DOContact")]
    [CopyMemberAlias("Attention", "P_Attention")]
    [CopyMemberAlias("ReferenceNo", "P_ReferenceNo")]
    [CopyMemberAlias("Ref1", "P_Ref1")]
    [CopyMemberAlias("Ref2", "P_Ref2")]
    [CopyMemberAlias("Remark1", "P_Remark1")]
    [CopyMemberAlias("Remark2", "P_Remark2")]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[GoodsReceivedNoteDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[GoodsReceivedNoteDate] >= LocalDateTimeThisWeek() AND [GoodsReceivedNoteDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[GoodsReceivedNoteDate] >= LocalDateTimeThisMonth() AND [GoodsReceivedNoteDate] < LocalDateTimeNextMonth()")]
    public class GoodsReceivedNotes : PurchaseBaseObject, IGLPosting, IUserDefineField, IStockDocBase, ISupportInventoryPurchaseTransferByDoc, ISupportInventoryTransferByDoc, IGLPostingHistory, IMultiLocation, ICancellable, IDueDate, IMasterProject, IMasterCostCentre, ISerialNumberDoc, IMasterLocation, ITransferFromInfo, ITransferToInfo, ISuspendedCheck, ITaxableAccountDoc, IBillingApprovalControl, ISupportBatchEmail, ISupportGroupFooter, ISupportPrintBarcode, IUniqueKey, IRecurring, ISupportRulePosting, ITransferablePurchaseDoc
    {
        // Backing fields for the persistent properties below; each is written only through
        // SetPropertyValue, so the change reaches OnChanged and the object is marked modified.
        private string goodsReceivedNoteCode;
        private DateTime goodsReceivedNoteDate;
        private string creditorName;
        private string attention;
        private string phone;
        private string fax;
        private string referenceNo;
        private string creditorDONo;
        private Terms term;
        [VisibleInListView(false)]
        private string deliveryTerm;
        private string ref1;
        private string ref2;
        private string remark1;
        private string remark2;
        private string deliverContact;
        private string deliverPhone;
        private string deliverFax;
        private bool isClosed;
        private CostCentre costCentre;
        private string address1;
        private string address2;
        [VisibleInListView(false)]
        private string address3;
        [VisibleInListView(false)]
        private string address4;
        [VisibleInListView(false)]
        private string deliverAddress1;
        private string deliverAddress2;
        private string deliverAddress3;
        [VisibleInListView(false)]
        private string deliverAddress4;
        private DateTime dueDate;
        private bool isPostAccruedAP;
        private bool isPast;
        private bool isApproved;

        public GoodsReceivedNotes(Session session)
            : base(session)
        {
        }

        // Holds the stored document date from before the user first edits it. It stays MinValue
        // for new objects and is set once, by OnChanged, on the first GoodsReceivedNoteDate change
        // of a loaded object; later date edits do not overwrite it.
        [NonPersistent]
        [Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        // Not stored; while true the posting-period rule on GoodsReceivedNoteDate applies, and
        // setting it to false lets a save skip that rule.
        [NonPersistent]
        [Browsable(false)]
        public bool IsCheckValid { get; set; } = true;

        // Read from system data on every access, defaulting to true when the setting is absent;
        // when true, OnSaving refuses to save a note without a creditor.
        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public bool CompulsorySelectSupplierToTransfer => SystemData.GetSystemData<bool>(Session, "CompulsorySelectSupplierToTransfer", true);

        // Seeds a brand-new note: the date comes from the working date, the due date is worked out
        // from it and the rate starts at 1. No creditor is set yet, so the date change passes
        // through OnChanged without touching currency or rate.
        public override void AfterConstruction()
        {
            base.AfterConstruction();

            GoodsReceivedNoteDate = AppData.WorkingDate;
            UpdateDueDate(GoodsReceivedNoteDate);
            CurrencyRate = decimal.One;
        }

        // Delegates to IDueDateLogic, which derives DueDate from the given date and the current
        // Term; the explicit IDueDate member below calls the same logic.
        public void UpdateDueDate(DateTime asOfDate)
        {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        // Runs after every property change. IsTaxInclusive is pushed down to all detail lines. A
        // change of Creditor or GoodsReceivedNoteDate refreshes currency-related values. Any other
        // change only reaches the branch after it, where a Term change, or a property reported as
        // DocDate, recomputes DueDate from GoodsReceivedNoteDate. Because Term is set inside the
        // Creditor branch, picking a creditor with a different term re-enters this method and so
        // also recomputes DueDate.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(IsTaxInclusive))
            {
                foreach (GoodsReceivedNoteDetails d in GoodsReceivedNoteDetailsCollection)
                    d.IsTaxInclusive = IsTaxInclusive;
            }
            if (propertyName == nameof(Creditor) || propertyName == nameof(GoodsReceivedNoteDate))
            {
                // IsNew excludes unsaved notes, so only a loaded note records the date it had in
                // the database; oldValue is cast directly because this branch runs only for the
                // DateTime date property.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(GoodsReceivedNoteDate))
                    DefaultTransactionDate = (DateTime)oldValue;

                // With no creditor, currency, purchaser and term fall back to the local currency
                // and the session defaults. The rate then always restarts from the chosen
                // currency's default purchase rates, discarding any rate typed earlier.
                if (propertyName == nameof(Creditor))
                {
                    Currency = Creditor == null ? Currencies.GetLocalCurrency(Session) : Creditor.Currency;
                    Purchaser = Creditor == null ? Purchasers.GetDefault(Session) : Creditor.Purchaser;
                    Term = Creditor == null ? Terms.GetDefault(Session) : Creditor.Term;
                    CurrencyRate = Currency.DefaultPurchaseRate;
                    ReverseRate = Currency.DefaultPurchaseReverseRate;
                }
                // Reached for both creditor and date changes, so moving the date of an unsaved
                // foreign-currency note re-fetches the period rate.
                if (Creditor != null)
                {
                    bool _newObject = Session.IsNewObject(this);
                    // The rate is looked up only for an unsaved note that is not being loaded or
                    // saved, is in a foreign currency and already has a date. Saved notes keep
                    // their stored rate.
                    if (_newObject && !IsLoading && !IsSaving && Currency.IsForeign && goodsReceivedNoteDate != DateTime.MinValue)
                    {
                        decimal _exchangeRate = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, GoodsReceivedNoteDate);
                        // A lookup result of zero or less means no period rate was found, so the
                        // default rate set above stays. For example, if the lookup returns 0 the
                        // currency's DefaultPurchaseRate is kept; if it returns 4.35 that replaces
                        // it.
                        if (_exchangeRate > decimal.Zero)
                            CurrencyRate = _exchangeRate;
                    }
                }
            }
            else if (propertyName == "DocDate" || propertyName == nameof(Term))
                UpdateDueDate(GoodsReceivedNoteDate);
        }

        // Copies the creditor's name, postal address, contact, fax and phone onto the header,
        // writing empty strings when no creditor is set. Delivery fields are left as they are.
        public void LoadCompanyInfo()
        {
            CreditorName = this.Creditor == null ? string.Empty : this.Creditor.CompanyName;
            Address1 = this.Creditor == null ? string.Empty : this.Creditor.Address1;
            Address2 = this.Creditor == null ? string.Empty : this.Creditor.Address2;
            Address3 = this.Creditor == null ? string.Empty : this.Creditor.Address3;
            Address4 = this.Creditor == null ? string.Empty : this.Creditor.Address4;
            Attention = this.Creditor == null ? string.Empty : this.Creditor.ContactPerson;
            Fax = this.Creditor == null ? string.Empty : this.Creditor.FaxNo1;
            Phone = this.Creditor == null ? string.Empty : this.Creditor.PhoneNo1;
        }

        // Unlike LoadCompanyInfo this writes nulls and also clears Creditor itself; that
        // assignment goes through OnChanged and resets currency, purchaser, term and rates to the
        // session defaults.
        public void ClearCompanyInfo()
        {
            Creditor = null;
            CreditorName = null;
            Address1 = null;
            Address2 = null;
            Address3 = null;
            Address4 = null;
            Attention = null;
            Fax = null;
            Phone = null;
        }

        // Builds a comma-separated list of localized status captions in a fixed order: closed,
        // cancelled, past, then transferred. For example, a closed and cancelled note gives the
        // two captions joined as "A, B". An empty string means no status applies.
        public override string GetObjectStatus()
        {
            string status = string.Empty;
            if (IsClosed)
                status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Closed);
            if (IsCancelled)
                status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            if (IsPast)
                status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.IsPast);
            // The serial-number check, which queries the database, runs only when no line has a
            // transferred quantity, so the transferred and serial-used captions never both appear.
            if (GoodsReceivedNoteDetailsCollection.Where(o => o.Transferred > decimal.Zero).Count() > 0)
                status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Transferred);
            else
            {
                if (IsSerialNoInUsed)
                    status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.SerialNoUsed);
            }

            return status;
        }

        // The accrued AP work is skipped for objects inside a nested object space and for objects
        // being deleted. All checks and postings run before base.OnSaving.
        protected override void OnSaving()
        {
            if (ObjectSpaceHelper.IsRoot(this) && !this.Session.IsObjectMarkedDeleted(this))
            {
                // Landing cost is recalculated over the detail lines before anything else, so the
                // amounts used for accrued posting below come after that recalculation.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.LandingCost))
                    LandingCostHelper.RecalculateLandingCost(Session, this.GoodsReceivedNoteDetailsCollection);

                // A code is generated only when none was entered, using the date and project, so a
                // user-typed code is kept. The unique index and RuleUniqueValue on the property
                // still guard against clashes.
                if (string.IsNullOrEmpty(GoodsReceivedNoteCode))
                    GoodsReceivedNoteCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, GoodsReceivedNoteDate, Project);

                // Throwing here aborts the save with a localized message instead of a validation
                // result.
                if (Creditor == null && CompulsorySelectSupplierToTransfer)
                    throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectSupplier"));

                // When the module is on, CleanUp runs on every save for this document's Id, even
                // when IsPostAccruedAP is false, and it runs before any new lines are built.
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.PurchaseAccruedAP))
                {
                    ITaxableAccountDoc _doc = this;
                    GLPostingHelper.CleanUp(Session, _doc.Id);
                    // Builds one debit line per accrued purchase account, summing net-of-tax
                    // amounts of all lines that map to it, then one contra line on the accrued
                    // accounts payable account.
                    if (IsPostAccruedAP)
                    {
                        List<IAccountDetailItem> DetailItems = new List<IAccountDetailItem>();
                        foreach (GoodsReceivedNoteDetails detail in GoodsReceivedNoteDetailsCollection)
                        {
                            {
                                // The accrued purchase account is looked up through the line's
                                // stock account preset. A preset without one aborts the save with
                                // AccruedAccountPurchaseNotDefined.
                                GLAccount stockAcctPreset = Session.Query<StockAccountPresets>().Where(a => a.Id == detail.Stock.StockAccountPreset.Id).Select(b => b.AccruedPurchaseAccount).FirstOrDefault();
                                if (stockAcctPreset != null)
                                {
                                    AccountDetailItem gltd = new AccountDetailItem(Id);
                                    gltd.GLAccount = stockAcctPreset;
                                    gltd.Doc = _doc;
                                    gltd.Description = _doc.Description;
                                    gltd.ReferenceNo = _doc.ReferenceNo;
                                    gltd.Department = _doc.Department;
                                    gltd.CostCentre = _doc.CostCentre;
                                    gltd.Project = _doc.Project;

                                    // Lines sharing an account are merged. The existing item is
                                    // not edited; a fresh item carrying the running total replaces
                                    // it at the same index. For example, lines with net 110 and
                                    // tax 10, then net 55 and tax 5, on one account give 100 and
                                    // then a replacement item of 150.
                                    if (DetailItems.Where(a => a.GLAccount == stockAcctPreset).Count() > 0)
                                    {
                                        IAccountDetailItem tmpLedger = DetailItems.Where(a => a.GLAccount == stockAcctPreset).Select(b => b).FirstOrDefault();
                                        // Foreign and local amounts are summed separately, each as
                                        // net minus tax.
                                        decimal amount = tmpLedger.Amount + (detail.NetAmount - detail.TaxAmount);
                                        decimal amountLocal = tmpLedger.AmountLocal + (detail.NetAmountLocal - detail.TaxAmountLocal);
                                        gltd.SetAmount(amount, amountLocal);
                                        DetailItems[DetailItems.FindIndex(a => a.GLAccount == stockAcctPreset)] = gltd;
                                    }
                                    else
                                    {
                                        // First line for this account: the item starts with this
                                        // line's net-of-tax amount.
                                        gltd.SetAmount(detail.NetAmount - detail.TaxAmount, detail.NetAmountLocal - detail.TaxAmountLocal);
                                        DetailItems.Add(gltd);
                                    }
                                }
                                else
                                    throw new AccruedAccountPurchaseNotDefined();
                            }
                        }
                        // line contra to this grn

                        GLAccount apAccruedAct = DefaultInterfaceAccounts.GetDIA(DIAType.AccruedAccountsPayable, Session);
                        // A missing accrued accounts payable default account aborts the save with
                        // AccruedAccountPaymentNotDefined after the debit lines were already
                        // built.
                        if (apAccruedAct != null)
                        {
                            AccountDetailItem line = new AccountDetailItem(Id);
                            line.GLAccount = apAccruedAct;
                            // The contra amount is the negated header net total plus the header
                            // tax total. With net total 165 and tax 15 it is -150, which offsets
                            // the 150 above when the header totals equal the line sums.
                            line.SetAmount(-_doc.NetTotalAmount + _doc.TaxTotalAmount, -_doc.NetTotalAmountLocal + _doc.TaxTotalAmountLocal);
                            line.Doc = _doc;
                            line.Description = _doc.Description;
                            line.ReferenceNo = _doc.ReferenceNo;
                            line.Department = _doc.Department;
                            line.CostCentre = _doc.CostCentre;
                            line.Project = _doc.Project;
                            DetailItems.Add(line);
                        }
                        else
                            throw new AccruedAccountPaymentNotDefined();

                        // At this point the list always holds at least the contra line, so GL
                        // transactions are created whenever IsPostAccruedAP is on and both
                        // accounts resolved.
                        if (DetailItems.Count > 0)
                            GLTransactionHelper.CreateGLTransactions(this.Session, _doc, DetailItems);
                    }
                }
            }
            // Called last so the base save logic sees the generated code and the recalculated
            // amounts.
            base.OnSaving();
        }

        public void PostAccruedAccounts(bool IsTransferFrom = false)
        {

        }

        // For GL posting the note is a credit-side document.
        DRCR IAccountDoc.DRCR
        {
            get
            {
                return DRCR.CR;
            }
        }

        // Journal type code written on GL postings from this document.
        string IAccountDoc.JournalType
        {
            get
            {
                return "GRN";
            }
        }

        TranxType IAccountDoc.TransactionType
        {
            get { return TranxType.GL; }
        }

        // The control account for posting is the creditor's GL account; with no creditor there is
        // none.
        GLAccount IAccountDoc.GLAccount
        {
            get
            {
                return Creditor == null ? null : Creditor.GLAccount;
            }
        }

        // GL posting walks the detail lines directly as its account detail items.
        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems
        {
            get
            {
                return this.GoodsReceivedNoteDetailsCollection;
            }
        }

        // Explicit interface entry forwards to the protected virtual hook, letting subclasses add
        // or change collected posting items; here it does nothing.
        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            OnCollectGLPostingItems(args);
        }

        protected virtual void OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
        }

        // Cleans up records that point at this note before the base delete: purchase transfer
        // links on its detail lines, stock-in serial number rows keyed by its Id, and purchase
        // price history for lines that have both stock and UOM.
        protected override void OnDeleting()
        {
            // The criteria walks from link to detail to note, so every link for any line of this
            // note is removed in one delete call.
            XPCollection<PurchaseTransferLink> links = new XPCollection<PurchaseTransferLink>(Session, new BinaryOperator("GoodsReceivedNoteDetail.GoodsReceivedNote", this));
            Session.Delete(links);

            // An empty Id would match rows with an empty DocId, so the serial number cleanup is
            // skipped in that case.
            if (this.Id != Guid.Empty)
            {
                XPCollection<StockInSerialNo> stockInSerials = new XPCollection<StockInSerialNo>(this.Session, new BinaryOperator("DocId", this.Id));
                this.Session.Delete(stockInSerials);
            }

            // Lines without stock or UOM are skipped because the price history is per stock and
            // UOM.
            foreach (GoodsReceivedNoteDetails detail in GoodsReceivedNoteDetailsCollection.Where(o => o.Stock != null && o.UOM != null))
                StockPurchasePriceHistory.UpdateDeletedPrice(Session, detail);
            base.OnDeleting();
        }

        // Unique at both database and validation level, limited to 30 characters. NonCloneable
        // leaves a clone without a code, so OnSaving generates a new one.
        [Indexed(Name = "UQ_GoodsReceivedNotes_GoodsReceivedNoteCode", Unique = true)]
        [Size(30)]
        [RuleUniqueValue(CustomMessageTemplate = "GRN '{GoodsReceivedNoteCode}' already exists.")]
        [AutoDocCode(CodeField = "GoodsReceivedNoteCode", TableName = "GoodsReceivedNotes", DateField = "GoodsReceivedNoteDate", ProjectField = "Project")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [XafDisplayName("GRN #")]
        [NonCloneable]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public string GoodsReceivedNoteCode
        {
            get => goodsReceivedNoteCode;
            set => SetPropertyValue(nameof(GoodsReceivedNoteCode), ref goodsReceivedNoteCode, value);
        }

        // The posting-period rule applies only while IsCheckValid is true. The cutoff-date rule
        // has no such condition. ImmediatePostData sends changes at once so OnChanged can refresh
        // the rate and DefaultTransactionDate.
        [XafDisplayName("Date")]
        [RuleCutoffDate]
        [RulePostingPeriod(TargetCriteria = "IsCheckValid = True")]
        [NonCloneable]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public DateTime GoodsReceivedNoteDate
        {
            get => goodsReceivedNoteDate;
            set => SetPropertyValue(nameof(GoodsReceivedNoteDate), ref goodsReceivedNoteDate, value);
        }

        [ExcelTemplateMember]
        public string CreditorName
        {
            get => creditorName;
            set => SetPropertyValue(nameof(CreditorName), ref creditorName, value);
        }

        [VisibleInListView(false)]
        public string Attention
        {
            get => attention;
            set => SetPropertyValue(nameof(Attention), ref attention, value);
        }

        [Size(100)]
        [VisibleInListView(false)]
        public string Phone
        {
            get => phone;
            set => SetPropertyValue(nameof(Phone), ref phone, value);
        }

        [Size(100)]
        [VisibleInListView(false)]
        public string Fax
        {
            get => fax;
            set => SetPropertyValue(nameof(Fax), ref fax, value);
        }

        [Size(50)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get => referenceNo;
            set => SetPropertyValue(nameof(ReferenceNo), ref referenceNo, value);
        }

        [Size(20)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string CreditorDONo
        {
            get => creditorDONo;
            set => SetPropertyValue(nameof(CreditorDONo), ref creditorDONo, value);
        }

        // Stored in column TermId. It is set from the creditor in OnChanged, and a change to it
        // recomputes DueDate.
        [Persistent("TermId")]
        [ExcelTemplateMember]
        public Terms Term
        {
            get => term;
            set => SetPropertyValue(nameof(Term), ref term, value);
        }

        [Size(50)]
        [VisibleInListView(false)]
        public string DeliveryTerm
        {
            get => deliveryTerm;
            set => SetPropertyValue(nameof(DeliveryTerm), ref deliveryTerm, value);
        }

        [Size(50)]
        [VisibleInListView(false)]
        public string Ref1
        {
            get => ref1;
            set => SetPropertyValue(nameof(Ref1), ref ref1, value);
        }

        [Size(50)]
        [VisibleInListView(false)]
        public string Ref2
        {
            get => ref2;
            set => SetPropertyValue(nameof(Ref2), ref ref2, value);
        }

        [Size(50)]
        [VisibleInListView(false)]
        public string Remark1
        {
            get => remark1;
            set => SetPropertyValue(nameof(Remark1), ref remark1, value);
        }

        [Size(50)]
        [VisibleInListView(false)]
        public string Remark2
        {
            get => remark2;
            set => SetPropertyValue(nameof(Remark2), ref remark2, value);
        }

        [Size(50)]
        [VisibleInListView(false)]
        public string DeliverContact
        {
            get => deliverContact;
            set => SetPropertyValue(nameof(DeliverContact), ref deliverContact, value);
        }

        [Size(100)]
        [VisibleInListView(false)]
        public string DeliverPhone
        {
            get => deliverPhone;
            set => SetPropertyValue(nameof(DeliverPhone), ref deliverPhone, value);
        }

        [Size(100)]
        [VisibleInListView(false)]
        public string DeliverFax
        {
            get => deliverFax;
            set => SetPropertyValue(nameof(DeliverFax), ref deliverFax, value);
        }

        // Not editable in the UI; when true it adds the closed caption to GetObjectStatus.
        [ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.DisplayName("Close")]
        [VisibleInListView(false)]
        public bool IsClosed
        {
            get => isClosed;
            set => SetPropertyValue(nameof(IsClosed), ref isClosed, value);
        }

        // Only active cost centres are offered for selection. The value is also copied onto the
        // accrued GL lines built in OnSaving.
        [RuleCompulsorySelectCostCentre]
        [Persistent("CostCentreId")]
        [DataSourceCriteria("IsActive = True")]
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        public CostCentre CostCentre
        {
            get => costCentre;
            set => SetPropertyValue(nameof(CostCentre), ref costCentre, value);
        }

        [VisibleInListView(false)]
        public string Address1
        {
            get => address1;
            set => SetPropertyValue(nameof(Address1), ref address1, value);
        }

        [VisibleInListView(false)]
        public string Address2
        {
            get => address2;
            set => SetPropertyValue(nameof(Address2), ref address2, value);
        }

        [VisibleInListView(false)]
        public string Address3
        {
            get => address3;
            set => SetPropertyValue(nameof(Address3), ref address3, value);
        }

        [VisibleInListView(false)]
        public string Address4
        {
            get => address4;
            set => SetPropertyValue(nameof(Address4), ref address4, value);
        }

        [VisibleInListView(false)]
        public string DeliverAddress1
        {
            get => deliverAddress1;
            set => SetPropertyValue(nameof(DeliverAddress1), ref deliverAddress1, value);
        }

        [VisibleInListView(false)]
        public string DeliverAddress2
        {
            get => deliverAddress2;
            set => SetPropertyValue(nameof(DeliverAddress2), ref deliverAddress2, value);
        }

        [VisibleInListView(false)]
        public string DeliverAddress3
        {
            get => deliverAddress3;
            set => SetPropertyValue(nameof(DeliverAddress3), ref deliverAddress3, value);
        }

        [VisibleInListView(false)]
        public string DeliverAddress4
        {
            get => deliverAddress4;
            set => SetPropertyValue(nameof(DeliverAddress4), ref deliverAddress4, value);
        }

        // Read-only in the UI and not cloned, because it is derived from the date and Term by
        // IDueDateLogic.
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember]
        [NonCloneable]
        public DateTime DueDate
        {
            get => dueDate;
            set => SetPropertyValue(nameof(DueDate), ref dueDate, value);
        }

        // Aggregated, so the lines belong to the note and are deleted with it. Nearly every
        // interface member below exposes this same collection.
        [Association("GoodsReceivedNoteDetailsReferencesGoodsReceivedNotes")]
        [Aggregated]
        [ExcelTemplateMember]
        public XPCollection<GoodsReceivedNoteDetails> GoodsReceivedNoteDetailsCollection
        {
            get => GetCollection<GoodsReceivedNoteDetails>(nameof(GoodsReceivedNoteDetailsCollection));
        }

        // Shown only with the accrued AP module; OnSaving posts accrued AP GL lines only when this
        // is true.
        [PelriNo.Sys.SysaVelModule2Member(PelriNo.Sys.ModuleValue2.PurchaseAccruedAP)]
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Post as Accrued AP")]
        public bool IsPostAccruedAP
        {
            get => isPostAccruedAP;
            set => SetPropertyValue(nameof(IsPostAccruedAP), ref isPostAccruedAP, value);
        }

        // Hidden and not cloned; when true it adds the past caption to GetObjectStatus.
        [Browsable(false)]
        [NonCloneable]
        public bool IsPast
        {
            get => isPast;
            set => SetPropertyValue(nameof(IsPast), ref isPast, value);
        }

        #region IDocBase Members

        string IDocBase.DocCode
        {
            get { return GoodsReceivedNoteCode; }
        }

        DateTime IDocDate.DocDate
        {
            get { return GoodsReceivedNoteDate; }
            set { GoodsReceivedNoteDate = value; }
        }

        // CreditorName doubles as the document description, so it becomes the description on the
        // accrued GL lines.
        string IDocBase.Description
        {
            get { return CreditorName; }
        }

        #endregion

        #region IWebDataItems Members

        // Lists both the header and the detail table for this document type.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.GoodsReceivedNotes, TableType.GoodsReceivedNoteDetails };
        }

        #endregion

        #region ISupportStockPosting Members

        // Only lines with stock, a UOM and a non-zero quantity produce stock postings. ToArray
        // returns a snapshot taken at call time.
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return this.GoodsReceivedNoteDetailsCollection.Where(o => o.Stock != null && o.UOM != null && o.Qty != 0.0m).ToArray();
        }

        #endregion

        #region ISupportInventoryTransferByDoc Members
        // Every detail line is offered for inventory transfer by document, unfiltered.
        IList<IInventoryTransferTo> ISupportInventoryTransferByDoc.Details
        {
            get { return this.GoodsReceivedNoteDetailsCollection.ToArray(); }
        }
        #endregion

        void IDueDate.UpdateDueDate(DateTime asOfDate)
        {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }
        #region ISupportGLPostingHistory Members

        Guid IGLPostingHistory.GetGLPostingDocumentId()
        {
            return Id;
        }

        #endregion

        #region InventoryTransferBy members

        // Feeds the base class's inventory handling with all detail lines as a snapshot array.
        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            IInventoryDetailItem[] details = GoodsReceivedNoteDetailsCollection.ToArray();
            return details;
        }

        // The base class reads lines through this untyped list; TotalLocalOneCentsDiff below also
        // sums over it.
        protected override System.Collections.IList DetailsCollection
        {
            get { return this.GoodsReceivedNoteDetailsCollection; }
        }

        // Gives the base class the name of the date property so it can handle the date
        // generically.
        protected override string DocDatePropertyName
        {
            get { return nameof(this.GoodsReceivedNoteDate); }
        }

        #endregion
        #region IMasterProject Members

        Project IMasterProject.Project
        {
            get { return this.Project; }
        }

        // The project, cost centre and location views all return snapshots of the same detail
        // lines under the matching detail interface.
        IList<IDetailProject> IMasterProject.Details
        {
            get { return this.GoodsReceivedNoteDetailsCollection.ToArray(); }
        }

        #endregion

        #region IMasterCostCentre Members

        CostCentre IMasterCostCentre.CostCentre
        {
            get { return this.CostCentre; }
        }

        IList<IDetailCostCentre> IMasterCostCentre.Details
        {
            get { return this.GoodsReceivedNoteDetailsCollection.ToArray(); }
        }

        #endregion

        #region IMasterLocation Members

        StockLocations IMasterLocation.Location
        {
            get { return StockLocation; }
        }

        IList<IDetailLocation> IMasterLocation.Details
        {
            get { return this.GoodsReceivedNoteDetailsCollection.ToArray(); }
        }


        #endregion
        #region ISerialNoDoc Members

        // Returns a new list of all detail lines viewed as serial number items; null only if the
        // collection itself is null.
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (this.GoodsReceivedNoteDetailsCollection != null)
                    return this.GoodsReceivedNoteDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                return null;
            }
        }

        // True once any serial number on a line of this note appears in a stock-out record. It
        // runs one database query per line with serial data, and stops at the first hit.
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsSerialNoInUsed
        {
            get
            {
                // Lines are chosen by a non-empty SerialNoCol, but the values split below come
                // from SerialNumber.
                IEnumerable<string> srlcols = GoodsReceivedNoteDetailsCollection.Where(o => !string.IsNullOrEmpty(o.SerialNoCol)).Select(o => o.SerialNumber);
                foreach (string serialNoCol in srlcols)
                {
                    // A value such as "A1,A2" becomes two numbers that are matched exactly against
                    // stock-out rows, so spaces around commas would make a number fail to match.
                    string[] srlnmbers = serialNoCol.Split(',');
                    if (Session.Query<StockOutSerialNo>().Where(a => srlnmbers.Contains(a.SerialNo)).Any())
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region ITransferFromInfo Members
        // Stored through XPO's by-name value storage, with no backing field. It is read-only in
        // the UI, up to 3000 characters, and not cloned, so a clone starts without it.
        [DevExpress.Xpo.DisplayName("Transfer From")]
        [EditorAlias("TransferFromInfoPropertyEditor")]
        [NonCloneable]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [Size(3000)]
        public string TransferFromInfo
        {
            get { return GetPropertyValue<string>(nameof(this.TransferFromInfo)); }
            set { SetPropertyValue(nameof(this.TransferFromInfo), value); }
        }
        #endregion

        #region ITransferToInfo Members
        [DevExpress.Xpo.DisplayName("Transfer To")]
        [EditorAlias("TransferToInfoPropertyEditor")]
        [NonCloneable]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [Size(3000)]
        public string TransferToInfo
        {
            get { return GetPropertyValue<string>(nameof(this.TransferToInfo)); }
            set { SetPropertyValue(nameof(this.TransferToInfo), value); }
        }
        #endregion
        #region IBillingApprovalControl Members

        // Returns null for an invalidated object. Otherwise it returns the first document-info
        // user who created the note, falling back to the current user's id and then to an empty
        // string.
        [Browsable(false)]
        public string RequestByUserId
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                {
                    DocumentInfo docInfo = DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault();
                    return docInfo != null && docInfo.FirstCreatedUserId != null && !string.IsNullOrEmpty(docInfo?.FirstCreatedUserId) ? docInfo.FirstCreatedUserId : (SecuritySystem.CurrentUserId != null ? SecuritySystem.CurrentUserId.ToString() : string.Empty);
                }
                return null;
            }
        }

        [VisibleInDetailView(false), VisibleInListView(false), ModelDefault("AllowEdit", "False"), ExcelTemplateMember]
        public bool IsApproved
        {
            get => isApproved;
            set => SetPropertyValue(nameof(IsApproved), ref isApproved, value);
        }


        // Null unless the approval module is on and at least one approval has a non-zero limit;
        // then it sums the limits of approved rows only. For example, limits 1000 (approved) and
        // 5000 (pending) give 1000, and no approved rows give 0.
        [Browsable(false), NonPersistent]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                return this.GoodsReceivedNoteApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApproval) && this.GoodsReceivedNoteApprovalsCollection.Where(a => a.MaxAmountLimit != 0).Any() ? this.GoodsReceivedNoteApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit) : default(decimal?);
            }
        }

        // True when any approval row is approved and the module is on; it drives the Appearance
        // rules that lock the note and its transfer actions.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool HasApproved
        {
            get
            {
                if (this.GoodsReceivedNoteApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApproval))
                    foreach (GoodsReceivedNoteApprovals item in this.GoodsReceivedNoteApprovalsCollection)
                        if (item.IsApproved) return true;
                return false;
            }
        }

        // Any rejected approval row makes this true; with the module off it is always false.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool HasRejected
        {
            get
            {
                if (this.GoodsReceivedNoteApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApproval))
                    foreach (GoodsReceivedNoteApprovals item in this.GoodsReceivedNoteApprovalsCollection)
                        if (item.IsRejected) return true;
                return false;
            }
        }

        // Exposes HasRejected under a persistent alias so the value can be evaluated through XPO
        // criteria.
        [Browsable(false), PersistentAlias("HasRejected")]
        public bool IsRejected
        {
            get { return (bool)EvaluateAlias(nameof(IsRejected)); }
        }

        // Aggregated approval rows owned by this note, shown only with the billing approval
        // module; GetDefaultApprover fills it.
        [Aggregated, Association("GoodsReceivedNoteApprovalsReferencesGoodsReceivedNotes", typeof(GoodsReceivedNoteApprovals))]
        [SysaVelModule2Member(ModuleValue2.BillingApproval)]
        public XPCollection<GoodsReceivedNoteApprovals> GoodsReceivedNoteApprovalsCollection
        {
            get
            {
                return this.GetCollection<GoodsReceivedNoteApprovals>(nameof(GoodsReceivedNoteApprovalsCollection));
            }
        }

        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails
        {
            get { return this.GoodsReceivedNoteApprovalsCollection; }
        }

        // Fills approvals only when the note has none, so existing approvals are never duplicated
        // or replaced.
        void IBillingApprovalControl.GetDefaultApprover()
        {
            if (this.GoodsReceivedNoteApprovalsCollection.Count == 0)
            {
                // Ranks approvers within each level and table id, preferring default approvers and
                // then ordering by user id. It keeps rank 1 for the fixed table id passed in,
                // ordered by level, so each level yields one approver unless rows tie.
                string sql = string.Format("SELECT Level, ApproverUserID, MaxAmountLimit, Rank " +
                        "FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit " +
                        "FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver " +
                        "WHERE Rank = 1 AND TableId = {0} Order By Level",
                        23);
                DevExpress.Xpo.DB.SelectedData data = Session.ExecuteQuery(sql);
                GoodsReceivedNoteApprovals approver = null;
                Guid userId = Guid.Empty;

                // Columns are read by position: 0 is the level, 1 the approver id and 2 the amount
                // limit.
                foreach (DevExpress.Xpo.DB.SelectStatementResultRow row in data.ResultSet[0].Rows)
                {
                    // When parsing fails, TryParse sets userId to Guid.Empty, so an unreadable id
                    // never carries over from the previous row.
                    Guid.TryParse(row.Values[1].ToString(), out userId);
                    decimal maxAmountLimit;
                    maxAmountLimit = 0;
                    // An unparsable limit leaves 0, which ApprovedTotalAmount ignores when
                    // checking for non-zero limits.
                    decimal.TryParse(row.Values[2].ToString(), out maxAmountLimit);
                    approver = new GoodsReceivedNoteApprovals(base.Session, userId)
                    {
                        Level = (int)row.Values[0],
                        MaxAmountLimit = maxAmountLimit
                    };
                    // Rows are added in level order from the query.
                    GoodsReceivedNoteApprovalsCollection.Add(approver);
                }
            }
        }
        #endregion

        #region Interface ISuspendedCheck
        // Drives a save rule: a saved note that is cancelled fails validation if any line has a
        // transferred quantity. New or uncancelled notes always pass.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This grn has been transferred. Transferred document cannot be cancelled.", ResultType = ValidationResultType.Error)]
        public bool DisallowCancelledTransferredTo
        {
            get
            {
                if (!this.Session.IsNewObject(this))
                {
                    if (this.IsCancelled)
                    {
                        bool result = this.GoodsReceivedNoteDetailsCollection.Where(o => o.Transferred > decimal.Zero).Count() == 0;
                        return result;
                    }
                }
                return true;
            }
        }

        // Batch email addresses the creditor, which is null when none is set.
        ICompany ISupportBatchEmail.Company => Creditor;

        string ISupportBatchEmail.Code => GoodsReceivedNoteCode;
        #endregion

        #region IUniqueKey interface

        string IUniqueKey.GetCurrentCode()
        {
            return GoodsReceivedNoteCode;
        }

        // Generates a fresh code with the same generator and inputs as OnSaving and overwrites the
        // current code.
        void IUniqueKey.GetNextCode()
        {
            GoodsReceivedNoteCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, GoodsReceivedNoteDate, Project);
        }

        string IUniqueKey.TableName => nameof(GoodsReceivedNotes);

        string IUniqueKey.DocCodeColumnName => nameof(GoodsReceivedNoteCode);

        string IUniqueKey.DocCodePropertyName => nameof(GoodsReceivedNoteCode);

        #endregion

        #region IRecurring implementation
        string IRecurring.DocCode
        {
            get { return GoodsReceivedNoteCode; }
            set { GoodsReceivedNoteCode = value; }
        }

        // Recurring documents use the header net total as their amount.
        decimal IRecurring.Amount => NetTotalAmount;

        DateTime IRecurring.DocDate
        {
            get { return GoodsReceivedNoteDate; }
            set { GoodsReceivedNoteDate = value; }
        }
        #endregion

        #region ISupportRulePosting applied customizations

        /// <summary>
        /// Flag to indicate whether to allow user to modify any causes change in transferred grn.
        /// </summary>
        [Browsable(false)]
        public bool AllowModifyTransferredTransaction
        {
            get
            {
                // False only when some line has been transferred and the current user lacks the
                // ModifyTransferredPurchaseTransaction permission; the Appearance rule then
                // disables the whole form and its lines.
                if (GoodsReceivedNoteDetailsCollection.Where(o => o.Transferred > decimal.Zero).Count() > 0 && !SecuritySystem.IsGranted(new OperationPermissionRequest("ModifyTransferredPurchaseTransaction"))) return false;
                return true;
            }
        }
        #endregion

        // Sums each line's local one-cent difference through the untyped DetailsCollection, cast
        // to account detail items.
        decimal IAccountDoc.TotalLocalOneCentsDiff => DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff);
    }

}
