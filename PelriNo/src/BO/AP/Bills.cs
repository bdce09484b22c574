/*
 * Models a supplier bill as a persisted accounts-payable document on the credit side, with its
 * lines in Details and payment matches read from APMatchedData rows whose PayForId equals this
 * bill's Id. A per-instance PayForObjectValidationHelper tracks whether the bill is matched, and
 * several validation properties read it to warn about or block saves and deletes. Construction
 * sets a default term, due date and received flag, and OnChanged keeps the due date and deferred
 * VAT in step with the posting date, term and creditor. Saving requires a creditor, clears matches
 * when needed, and fills blank codes. GL collection adds paired tax lines for deposit knockoffs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.BO.GST;
using PelriNo.BO.Others;
using PelriNo.BO.SharedPart;
using PelriNo.Exceptions;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Localization;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.AP
{
    /// <summary>
    /// The Appearance rule disables every item once FromDocType is set, so bills posted from
    /// another document are read-only in the UI. The combination rule rejects a save when the same
    /// supplier invoice number already exists for a creditor with the same CompanyCode.
    /// </summary>
    [NavigationItem("AP")]
    [VisibleInReports]
    [SysaVelStarterPackModule("")]
    [JournalType("BILL")]
    [XafDisplayName("Bills")]
    [XafDefaultProperty("DocCode")]
    [ImageName("BO_Bill")]
    [Persistent("Bills")]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [SysaVelFreeModule]
    [SysaVelModule(ModuleValue.Service)]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "True")]
    [Appearance("PostedFromSales", TargetItems = "*", 
        Criteria = "Not IsNullOrEmpty(FromDocType)", Context = "Any",
        Enabled = false)]
    [FriendlyKeyProperty("DocCode")]
    [RuleCombinationOfPropertiesIsUnique(null, "Save", "CreditorInvNo; Creditor.CompanyCode",
        CustomMessageTemplate = "This supplier already has the supplier invoice number!")]
    [OnlineVideo(typeof(Bills))]
    public class Bills : PelriNo.BO.SharedPart.APDoc, IReferenceComplex, IPayFor, IKnockoffObject, PelriNo.Common.IUserDefineField, IDueDate, ITaxableDoc, IImportedService, IKnockoffObjectValidator,
        ISuspendedCheck, IDeferredVAT, IIsObjectToAudit, ISupportGroupFooter, IUniqueKey, IRecurring
    {
        /// <summary>
        /// Snapshot of IsDeferredVAT taken by ReadKnockoffObjectValues, together with the four old
        /// values below.
        /// </summary>
        bool _oldDeferredVAT;
        string _oldReferenceNo;
        TaxCodes _oldTaxCode;
        string _oldDescription;
        Project _oldProject;
        /// <summary>
        /// Each bill holds its own helper, so original values read by ReadOriginalValues belong to
        /// this instance only.
        /// </summary>
        PayForObjectValidationHelper<APMatchedData> knockoffHelper = new PayForObjectValidationHelper<APMatchedData>();

        /// <summary>
        /// Fixes the document to the credit side and passes "BIL" to the base class.
        /// </summary>
        public Bills(Session session) : base(session, DRCR.CR, "BIL")
        {
        }

        /// <summary>
        /// The database index keeps BillCode unique for every row, while the validation rule is
        /// checked only for bills with an empty FromDocType. A blank code is filled in OnSaving or
        /// through IUniqueKey.GetNextCode.
        /// </summary>
        [Indexed(Name = "UQ__Bills__1CC9F83E6AC5C326", Unique = true)]
        [RuleUniqueValue(CustomMessageTemplate = "Bill '{DocCode}' already exists.",
            TargetCriteria = "IsNullOrEmpty(FromDocType)")]
        [DisplayName("Bill No")]
        [Persistent("BillCode")]
        [AutoDocCode(CodeField = "BillCode", DateField = "PostingDate", TableName = "Bills", ProjectField = "Project")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable]
        [Size(30)]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public string DocCode
        {
            get { return fDocCode; }
            set { SetPropertyValue("DocCode", ref fDocCode, value); }
        }
        string fDocCode;

        /// <summary>
        /// Lets the base class read and write the document code through DocCode, so both names
        /// refer to the same stored BillCode.
        /// </summary>
        protected override string Code
        {
            get { return DocCode; }
            set { DocCode = value; }
        }

        [DisplayName("Date")]
        [Persistent("BillDate")]
        [RuleRequiredField]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        [NonCloneable]
        public DateTime DocDate
        {
            get { return fDocDate; }
            set { SetPropertyValue("DocDate", ref fDocDate, value); }
        }
        DateTime fDocDate;

        /// <summary>
        /// Maps the base class date onto DocDate, stored in the BillDate column.
        /// </summary>
        protected override DateTime Date
        {
            get { return DocDate; }
            set { DocDate = value; }
        }

        /// <summary>
        /// Required only once the object is no longer new. On the first save OnSaving copies
        /// DocCode into a blank value, so a new bill passes without one.
        /// </summary>
        [Size(30)]
        [XafDisplayName("Supplier INV #")]
        [ExcelTemplateMember]
        [NonCloneable]
        [RuleRequiredField(TargetCriteria = "IsNew = False")]
        public string CreditorInvNo
        {
            get { return fCreditorInvNo; }
            set { SetPropertyValue("CreditorInvNo", ref fCreditorInvNo, value); }
        }
        string fCreditorInvNo;

        [Size(SizeAttribute.Unlimited)]
        [DisplayName("From")]
        [ExcelTemplateMember]
        public string BillFrom
        {
            get { return fBillFrom; }
            set { SetPropertyValue("BillFrom", ref fBillFrom, value); }
        }
        string fBillFrom;

        [VisibleInListView(false)]
        [Persistent("TermId")]
        [ExcelTemplateMember]
        public Terms Term
        {
            get { return fTerm; }
            set { SetPropertyValue("Term", ref fTerm, value); }
        }
        Terms fTerm;

        /// <summary>
        /// Not editable; recalculated by UpdateDueDate when the posting date or term changes.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember]
        [NonCloneable]
        public DateTime DueDate
        {
            get { return fDueDate; }
            set { SetPropertyValue("DueDate", ref fDueDate, value); }
        }
        DateTime fDueDate;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule3Member(ModuleValue3.ExpiryDate)]
        [NonCloneable]
        [ExcelTemplateMember]
        public DateTime ForecastDueDate
        {
            get { return fForecastDueDate; }
            set { SetPropertyValue("ForecastDueDate", ref fForecastDueDate, value); }
        }
        DateTime fForecastDueDate;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember]
        public string Description2
        {
            get { return fDescription2; }
            set { SetPropertyValue("Description2", ref fDescription2, value); }
        }
        string fDescription2;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string ImportDeclarationNo
        {
            get { return _ImportDeclarationNo; }
            set { SetPropertyValue("ImportDeclarationNo", ref _ImportDeclarationNo, value); }
        }
        string _ImportDeclarationNo;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("K1 Goods Removed")]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        public bool IsK1GoodsRemoved
        {
            get { return _IsK1GoodsRemoved; }
            set { SetPropertyValue("IsK1GoodsRemoved", ref _IsK1GoodsRemoved, value); }
        }
        bool _IsK1GoodsRemoved;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Browsable(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        public bool IsReliefImported
        {
            get { return _IsReliefImported; }
            set { SetPropertyValue("IsReliefImported", ref _IsReliefImported, value); }
        }
        bool _IsReliefImported;

        /// <summary>
        /// Aggregated child that OnDeleting removes explicitly when IsK1GoodsRemoved is true.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("K1GoodsRemovedId")]
        [Aggregated]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [NonCloneable]
        public K1GoodsRemoved K1GoodsRemoved
        {
            get { return _K1GoodsRemoved; }
            set { SetPropertyValue("K1GoodsRemoved", ref _K1GoodsRemoved, value); }
        }
        K1GoodsRemoved _K1GoodsRemoved;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [DisplayName("Imported Service Posted")]
        [NonCloneable]
        public bool IsImportedServicePosted
        {
            get { return _IsImportedServicePosted; }
            set { SetPropertyValue("IsImportedServicePosted", ref _IsImportedServicePosted, value); }
        }
        bool _IsImportedServicePosted;

        /// <summary>
        /// Exposes the detail lines to IImportedService through the base DetailItems list.
        /// </summary>
        IEnumerable<ITaxableAccountDetailItem> IImportedService.DetailItems { get { return DetailItems; } }

        [Association(typeof(BillDetails))]
        [Aggregated]
        [ExcelTemplateMember]
        public XPCollection<BillDetails> Details
        {
            get { return GetCollection<BillDetails>("Details"); }
        }

        /// <summary>
        /// Built lazily on first access with a PayForId = Id filter and then cached, so the filter
        /// keeps the Id value present at that first read.
        /// </summary>
        [Aggregated]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        [VisibleInDetailView(false)]
        public XPCollection<APMatchedData> MatchedDataCollection
        {
            get
            {
                if (_matchedDataCollection == null)
                    _matchedDataCollection = new XPCollection<APMatchedData>(Session,
                        new BinaryOperator("PayForId", Id));
                return _matchedDataCollection;
            }
        }
        XPCollection<APMatchedData> _matchedDataCollection;

        /// <summary>
        /// Stored through the base property store rather than a local field; Outstanding subtracts
        /// it from DueAmount.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonCloneable]
        public decimal TotalPaid
        {
            get
            {             
               return  GetPropertyValue<decimal>("TotalPaid");
            }

            set
            {
                SetPropertyValue("TotalPaid", value);
            }
        }

        /// <summary>
        /// For example, DueAmount 1000 and TotalPaid 400 give 600; overpayment yields a negative
        /// value.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        public decimal Outstanding
        {
            get { return DueAmount - TotalPaid; }
        }

        /// <summary>
        /// For saved objects the answer is computed once and cached: true unless the bill is
        /// matched and the "AllowModifyAfterKnockOff" setting is false. New objects get true
        /// without caching, so the check runs again after the first save.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeDetailItemAfterKnockoff
        {
            get
            {
                if (!Session.IsNewObject(this) && allowChangeDetailItemAfterKnockoff == null)
                {
                    bool isMatched = knockoffHelper.IsMatched(Session, this);
                    bool sysDefined = SystemData.GetSystemData(Session, "AllowModifyAfterKnockOff", false);
                    allowChangeDetailItemAfterKnockoff = (!isMatched || sysDefined);
                    return allowChangeDetailItemAfterKnockoff.HasValue ? allowChangeDetailItemAfterKnockoff.Value : true;
                }
                return allowChangeDetailItemAfterKnockoff != null ? allowChangeDetailItemAfterKnockoff.Value : true;
            }
        }
        private bool? allowChangeDetailItemAfterKnockoff = null;

        /// <summary>
        /// Term is set before UpdateDueDate runs, so the first due date is derived from the default
        /// term.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Term = Terms.GetDefault(Session);
            UpdateDueDate(PostingDate);
            GetMarkAsReceivedOption();

        }

        /// <summary>
        /// Reads the "MarkAsReceived" setting. If it is empty or LastSaving, the
        /// "MarkAsReceivedLastSave" value decides and only MarkAsReceived gives true. If the
        /// setting is MarkAsReceived, IsReceived is true. Any other value leaves IsReceived
        /// unchanged.
        /// </summary>
        private void GetMarkAsReceivedOption()
        {
            var IsMarkAsReceived = SystemData.GetSystemData<string>(Session, "MarkAsReceived", null);
            if(IsMarkAsReceived == MarkAsReceivedStrategy.LastSaving.ToString() || string.IsNullOrEmpty(IsMarkAsReceived))
            {
                var lastSaveState = SystemData.GetSystemData<string>(Session, "MarkAsReceivedLastSave", null);
                if (lastSaveState != null && lastSaveState == MarkAsReceivedStrategy.MarkAsReceived.ToString())
                    IsReceived = true;
                else
                    IsReceived = false;
            }
            else if(IsMarkAsReceived == MarkAsReceivedStrategy.MarkAsReceived.ToString())
            {
                IsReceived = true;
            }
                
        }

        /// <summary>
        /// Delegates the calculation to IDueDateLogic, which receives this bill as its IDueDate.
        /// </summary>
        public void UpdateDueDate(DateTime asOfDate)
        {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        /// <summary>
        /// Returns a new list on each call, so adding to it does not change Details.
        /// </summary>
        internal override IList<APDocDetail> DetailItems
        {
            get { return Details.ToList<APDocDetail>(); }
        }

        protected override IList DetailsCollection
        {
            get { return Details; }
        }

        /// <summary>
        /// Records original values for the knockoff helper before the base save completes, so later
        /// checks start from the state just saved.
        /// </summary>
        protected override void OnSaved()
        {
            knockoffHelper.ReadOriginalValues(this);
            base.OnSaved();
        }

        /// <summary>
        /// Bills loaded with a FromDocType are not audited; the flag is refreshed again in
        /// OnChanged.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
            _isObjectToAudit = string.IsNullOrEmpty(FromDocType);
        }

        /// <summary>
        /// The checks run only for root objects that are not being deleted, so nested or deleted
        /// saves skip the creditor requirement and code generation.
        /// </summary>
        protected override void OnSaving()
        {
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                if (Creditor == null)
                    throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectSupplier"));
                // ClearMatchedNeeded can be true only when the setting allows changes after
                // knockoff; otherwise the AllowModifyAfterKnockoff rule has already blocked the
                // save.
                if (knockoffHelper.IsClearKnockoffNeeded(Session, this) || ClearMatchedNeeded)
                {
                    knockoffHelper.ClearKnockoff(Session, this);
                }
                // The generated code depends on DocDate and Project, so both should be set before
                // the first save.
                if (string.IsNullOrEmpty(DocCode))
                    DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
                if (Session.IsNewObject(this) && string.IsNullOrEmpty(CreditorInvNo))
                {
                    CreditorInvNo = DocCode;
                }

            }
            base.OnSaving();
        }

        /// <summary>
        /// Matches are cleared before the base delete runs. The K1 goods record is fetched by key
        /// and deleted only when IsK1GoodsRemoved is set.
        /// </summary>
        protected override void OnDeleting()
        {
            knockoffHelper.ClearKnockoff(Session, this);
            if (IsK1GoodsRemoved)
            {
                K1GoodsRemoved k1 = Session.GetObjectByKey<K1GoodsRemoved>(K1GoodsRemoved.Id);
                Session.Delete(k1);
            }
            base.OnDeleting();
        }

        /// <summary>
        /// Changing PostingDate or Term recalculates the due date from PostingDate. FromDocType
        /// changes refresh the audit flag.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "PostingDate" || propertyName == "Term")
            {
                UpdateDueDate(PostingDate);
            }
            else if (propertyName == "FromDocType")
            {
                _isObjectToAudit = string.IsNullOrEmpty(FromDocType);
            }
            // Because && binds tighter than ||, the condition means new object, or currency
            // differs from the creditor's, or neither loading nor saving. Only a Creditor change
            // then copies the creditor's deferred VAT flag.
            if (Creditor != null && (IsNew || Currency != Creditor.Currency || !IsLoading && !IsSaving))
            {
                if (propertyName == "Creditor")
                {
                    IsDeferredVAT = Creditor.IsDeferredVAT;
                }
            }
        }

        /// <summary>
        /// Copies address and term from the creditor; with no creditor the address becomes empty
        /// and the term falls back to the default.
        /// </summary>
        public void LoadCompanyInfo()
        {
            var creditor = Creditor;
            BillFrom = creditor == null ? string.Empty : creditor.FullAddress;
            Term = creditor == null ? Maint.Terms.GetDefault(Session) : creditor.Term;
        }

        /// <summary>
        /// Clears creditor, address and term together; Term is left null rather than defaulted.
        /// </summary>
        public void ClearCompanyInfo()
        {
            Creditor = null;
            BillFrom = null;
            Term = null;
        }

        /// <summary>
        /// Snapshots the values that knockoff checks depend on. The tax code is captured only for
        /// PastBills, and detail originals only for bills already in the database.
        /// </summary>
        public void ReadKnockoffObjectValues()
        {
            knockoffHelper.ReadOriginalValues(this);
            _oldDeferredVAT = IsDeferredVAT;
            _oldReferenceNo = ReferenceNo;
            _oldDescription = Description;
            _oldProject = Project;
            if (this is PastBills) _oldTaxCode = (this as PastBills).TaxCode;
            if (!Session.IsNewObject(this)) Details.ToList().ForEach(a => a.ReadOriginalValues());
        }

        /// <summary>
        /// Skipped when matches are about to be cleared. For each deposit knockoff, the amount is
        /// KnockoffAmount times TaxRate, rounded to two places, and local amount is that times
        /// CurrencyRate. Example: 100 × 0.06 gives 6.00, and × 4.5 gives 27.00 local.
        /// </summary>
        protected override void OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            base.OnCollectGLPostingItems(args);
            if (!knockoffHelper.IsClearKnockoffNeeded(Session, this))
            {
                APDepositKnockoffInquiry inquiry = new APDepositKnockoffInquiry();
                IEnumerable<DepositKnockoffInfo> knockoffs = inquiry.GetDepositKnockoffItems(Session, Id);
                foreach (DepositKnockoffInfo info in knockoffs)
                {
                    TaxCodes taxCode = info.TaxCode;
                    decimal amountDR = PelriNo.Common.AdjustmentHelper.RoundUp((info.KnockoffAmount * info.TaxRate), 2, MidpointRounding.AwayFromZero);
                    decimal amountDRLocal = PelriNo.Common.AdjustmentHelper.RoundUp((amountDR * info.CurrencyRate), 2, MidpointRounding.AwayFromZero);
                    // A nonzero amount needs the tax code's self-recipient account; a zero amount
                    // with no account adds lines with a null account.
                    if (taxCode.GLAccountSelfRecipient == null && amountDR != decimal.Zero)
                        throw new Exceptions.TaxCodeGLAccountNotDefinedException(taxCode.Id, taxCode.TaxCode);
                    TaxableAccountDetailItem item = new TaxableAccountDetailItem(Id)
                    {
                        Doc = this,
                        Description = Description,
                        ReferenceNo = ReferenceNo,
                        Department = Department,
                        CostCentre = CostCentre,
                        Project = Project,
                        Amount = amountDR,
                        AmountLocal = amountDRLocal,
                        NetAmount = amountDR,
                        NetAmountLocal = amountDRLocal,
                        SubAmount = amountDR,
                        SubAmountLocal = amountDRLocal,
                        TaxExclusiveAmount = amountDR,
                        TaxExclusiveAmountLocal = amountDRLocal,
                        GLAccount = taxCode.GLAccountSelfRecipient,
                        GroupPosting = false
                    };

                    // The offsetting line carries the negated amounts against the preset
                    // SSTFromSupplierDeposit account, so each pair nets to zero.
                    TaxableAccountDetailItem taxDetail = new TaxableAccountDetailItem(Id)
                    {
                        Doc = this,
                        Description = Description,
                        ReferenceNo = ReferenceNo,
                        Department = Department,
                        CostCentre = CostCentre,
                        Project = Project,
                        Amount = -amountDR,
                        AmountLocal = -amountDRLocal,
                        NetAmount = -amountDR,
                        NetAmountLocal = -amountDRLocal,
                        SubAmount = -amountDR,
                        SubAmountLocal = -amountDRLocal,
                        TaxExclusiveAmount = -amountDR,
                        TaxExclusiveAmountLocal = -amountDRLocal,
                        GLAccount = GSTSetting.GetPresetAccount(Session, GSTPresetAccountType.SSTFromSupplierDeposit),
                        GroupPosting = false
                    };

                    args.PostingItems.Add(item);
                    args.PostingItems.Add(taxDetail);
                }
            }
        }

        /// <summary>
        /// Knockoff matching sees the bill's Id, the creditor's GL account (null without a
        /// creditor), and the due amounts in document and local currency.
        /// </summary>
        Guid IKnockoffObject.KnockoffRefId { get { return Id; } }

        IAccountDoc IKnockoffObject.Doc { get { return this; } }

        GLAccount IKnockoffObject.KnockoffAccount { get { return Creditor == null ? null : Creditor.GLAccount; } }

        decimal IKnockoffObject.Amount { get { return DueAmount; } }

        decimal IKnockoffObject.AmountLocal { get { return DueAmountLocal; } }

        /// <summary>
        /// Names the bill header table and its detail table.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new[] { Common.TableType.Bills, Common.TableType.BillDetails };
        }

        string IReferenceSimple.ReferenceNo
        {
            get { return ReferenceNo; }
        }

        /// <summary>
        /// A false result fails Save and Delete for bills without FromDocType. It is false only
        /// when matches would need clearing and the "AllowModifyAfterKnockOff" setting is off.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", InvertResult = false,
            TargetCriteria = "IsNullOrEmpty(FromDocType)",
            CustomMessageTemplate = "Bill '{DocCode}' is already knocked-off. Modification is not allowed.")]
        public bool AllowModifyAfterKnockoff
        {
            get
            {
                bool isClearKnockoffNeeded = knockoffHelper.IsClearKnockoffNeeded(Session, this);
                if (isClearKnockoffNeeded)
                {
                    bool sysDefined = SystemData.GetSystemData(Session, "AllowModifyAfterKnockOff", false);
                    return sysDefined;
                }
                return true;
            }
        }

        /// <summary>
        /// With InvertResult, a true value raises a warning. It is true only when the setting
        /// allows changes and matches need clearing, and OnSaving then clears them.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", InvertResult = true,
            TargetCriteria = "IsNullOrEmpty(FromDocType)",
            ResultType = ValidationResultType.Warning,
            CustomMessageTemplate = "{DocCode} is already knocked-off. Matched data will be cleared.")]
        public bool ClearMatchedNeeded
        {
            get
            {
                if (SystemData.GetSystemData(Session, "AllowModifyAfterKnockOff", false))
                {
                    bool k = knockoffHelper.IsClearKnockoffNeeded(Session, this);
                    return k;
                }
                return false;
            }
        }

        /// <summary>
        /// Warns on Delete whenever the bill is matched, since OnDeleting clears the matches.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Delete", InvertResult = true,
            TargetCriteria = "IsNullOrEmpty(FromDocType)",
            ResultType = ValidationResultType.Warning,
            CustomMessageTemplate = "{DocCode} is already knocked-off. Matched data will be cleared.")]
        public bool IsDeletingMatched
        {
            get
            {
                bool isMatched = knockoffHelper.IsMatched(Session, this);
                return isMatched;
            }
        }

        /// <summary>
        /// Ref1 is the supplier invoice number and Ref2 the reference number.
        /// </summary>
        string IReferenceComplex.Ref1
        {
            get { return CreditorInvNo; }
        }

        string IReferenceComplex.Ref2
        {
            get { return ReferenceNo; }
        }

        /// <summary>
        /// Appends captions with a comma separator. Imported goods takes priority over
        /// posted-from-purchase, and imported services is added independently. Example: base
        /// "Posted" with IsK1GoodsRemoved gives "Posted, " plus the imported goods caption.
        /// </summary>
        public override string GetObjectStatus()
        {
            string status = base.GetObjectStatus();
            if (IsK1GoodsRemoved || IsReliefImported)
                status = status + (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.ImportedGoods);
            else if (!string.IsNullOrEmpty(FromDocType))
                status = status + (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.PostedFromPurchase);
            if (IsImportedServicePosted)
                status = status + (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.ImportedServices);

            return status;
        }

        /// <summary>
        /// Taxable when any detail line has a tax code, or when the K1 goods record has one.
        /// </summary>
        bool ITaxableDoc.IsTaxable()
        {
            return Details.Where(o => o.TaxCode != null).Count() > 0 || (K1GoodsRemoved != null && K1GoodsRemoved.TaxCode != null);
        }

        [VisibleInListView(false)]
        [ImmediatePostData]
        [ExcelTemplateMember(Index = 30)]
        [XafDisplayName("Deferred VAT")]
        [SysaVelModule1Member(ModuleValue.Malaysia_GST)]
        [Country("PH")]
        public bool IsDeferredVAT
        {
            get { return _IsDeferredVAT; }
            set { SetPropertyValue("IsDeferredVAT", ref _IsDeferredVAT, value); }
        }
        bool _IsDeferredVAT;

        /// <summary>
        /// Returns an array copy of the details for deferred VAT processing.
        /// </summary>
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems { get { return Details.ToArray(); } }

        /// <summary>
        /// Starts true for new objects; OnLoaded and FromDocType changes set it from whether
        /// FromDocType is empty.
        /// </summary>
        bool _isObjectToAudit = true;

        bool IIsObjectToAudit.IsObjectToAudit()
        {
            return _isObjectToAudit;
        }

        string IUniqueKey.GetCurrentCode()
        {
            return DocCode;
        }

        /// <summary>
        /// Always replaces DocCode with a freshly generated code, even when one is already set.
        /// </summary>
        void IUniqueKey.GetNextCode()
        {
            DocCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
        }

        /// <summary>
        /// The table and column names match the Persistent attributes on the class and DocCode.
        /// </summary>
        string IUniqueKey.TableName => "Bills";

        string IUniqueKey.DocCodeColumnName => "BillCode";

        string IUniqueKey.DocCodePropertyName => "DocCode";

        string IRecurring.DocCode
        {
            get { return DocCode; }
            set { DocCode = value; }
        }

        /// <summary>
        /// Recurring copies use NetTotalAmount, not DueAmount.
        /// </summary>
        decimal IRecurring.Amount => NetTotalAmount;

        DateTime IRecurring.DocDate
        {
            get { return DocDate; }
            set { DocDate = value; }
        }
    }
}
