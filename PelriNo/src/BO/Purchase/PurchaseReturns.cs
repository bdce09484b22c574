/*
 * Stores a purchase return against a creditor, with its address fields, detail lines, approval
 * records and knockoff matches against payable documents, and exposes them through many interfaces
 * for stock, GL, serial-number, tax, approval and unique-code handling. Changing the creditor or
 * the return date resets currency, purchaser, rates and posting date. A root save that is not a
 * delete ensures detail posting accounts, fills a blank code, syncs knockoff matches, clears them
 * when cancelled, and then passes the object to InheritanceHelper.PostPurchaseReturnToAPCN.
 * Deleting removes the APCN found under the same Id and the stock-out serial numbers whose DocId
 * is this Id. Matched data is loaded lazily by PaymentId = Id and feeds APMatch, UnmatchAmount and
 * KnockOffItemsInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.BO.AP;
using PelriNo.BO.BillingApprovalControl;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.SerialNumber;
using PelriNo.BO.Stock;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using SYSAVEL.ERP.Sys.Plugin.Base;
using Xpand.Persistent.Base.General;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Common;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Purchase
{
    // Once HasApproved is true, the Appearance rule disables every item plus the approvals and
    // notes. The RuleObjectExists rule is inverted, so saving fails when an APCN with a different
    // Id already has a DocCode equal to PurchaseReturnCode.
    [SysaVelStarterPackPlusModule("")]
    [SysaVelModule(ModuleValue.Purchase)]
    [NavigationItem("Purchases")]
    [VisibleInReports]
    [Appearance("HasApproved", "HasApproved = true", TargetItems = "*;PurchaseReturnApprovalsCollection;Notes", Enabled = false)]
    [System.ComponentModel.DisplayName("Purchase Returns")]
    [ImageName("BO_Person")]
    [FriendlyKeyProperty("PurchaseReturnCode")]
    [DefaultClassOptions]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("Purchaser", "Purchaser")]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[PurchaseReturnDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[PurchaseReturnDate] >= LocalDateTimeThisWeek() AND [PurchaseReturnDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[PurchaseReturnDate] >= LocalDateTimeThisMonth() AND [PurchaseReturnDate] < LocalDateTimeNextMonth()")]
    [OnlineVideo(typeof(PurchaseReturns))]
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
    [RuleObjectExists("Id != '@This.Id' And DocCode = '@This.PurchaseReturnCode'", LooksFor = typeof(APCN), SkipNullOrEmptyValues = true, InvertResult = true, CustomMessageTemplate = "Supplier Credit Note '{PurchaseReturnCode}' already exists.")]
    public class PurchaseReturns : PurchaseBaseObject, IUserDefineField, IStockDocBase, IAccountDoc
                                   , ISupportStockPosting, IGLPostingHistory, IMultiLocation, ICancellable, IPostingDate, IPayment
                                   , IKnockoffObject, IReferenceSimple
                                   , IMasterProject, IMasterCostCentre
                                   , ISerialNumberDoc, ISerialNumberDocBase, ISerialNumberDocStockOut
                                   , ITaxableDoc, IMasterLocation, ISupportDocBase
                                   , ISuspendedCheck, IBillingApprovalControl
                                   , IAPKnockoffPayment, IKnockoffPayment, ISupportBatchEmail, ISupportGroupFooter, IUniqueKey, IDeferredVAT
    {
        // Cache for APMatch, built on first read of that property. OnLoaded and OnSaved refresh it
        // only if it already exists.
        private APKnockoff _APMatch;
        // Built on first read of MatchedData and then reused for the object's lifetime.
        private XPCollection<APMatchedData> _MatchedData;
        private string _PurchaseInvoice;
        private string fPurchaseReturnCode;
        private DateTime fPurchaseReturnDate;
        private string fCreditorName;
        private string fAttention;
        private string fPhone;
        private string fFax;
        private string fReferenceNo;
        private string fCreditorCNNo;
        private string fRef1;
        private string fRef2;
        private string fRemark1;
        private string fRemark2;
        private string fDeliverContact;
        private string fDeliverPhone;
        private string fDeliverFax;
        private bool fIsReceived;
        private DateTime fPostingDate;
        private CostCentre fCostCentre;
        private string fAddress1;
        private string fAddress2;
        private string fAddress3;
        private string fAddress4;
        private string fDeliverAddress1;
        private string fDeliverAddress2;
        private string fDeliverAddress3;
        private string fDeliverAddress4;
        private string _Reason;
        // Backing value for UnmatchAmount, which the CalculatedValue attribute fills rather than
        // user input.
        private decimal _UnmatchAmount;
        private bool fIsApproved;
        private bool _IsDeferredVAT;

        // Holds the PurchaseReturnDate that an existing document had before its first date edit in
        // this session. It stays MinValue for new objects and is only set from OnChanged.
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        public PurchaseReturns(Session session) : base(session) { }

        // PurchaseReturnDate is assigned after PostingDate, and OnChanged then copies it into
        // PostingDate again, so both start equal. The rate starts at 1 until a creditor supplies
        // its currency's rate.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            PostingDate = AppData.WorkingDate;
            PurchaseReturnDate = AppData.WorkingDate;
            CurrencyRate = 1M;
        }

        // These two overrides tell the base class which collection holds the detail lines and
        // which property is the document date.
        protected override IList DetailsCollection => PurchaseReturnDetailsCollection;
        protected override string DocDatePropertyName => nameof(PurchaseReturnDate);

        // Refresh runs only when the knockoff cache was already built, so loading never forces the
        // matched-data query.
        protected override void OnLoaded()
        {
            if (_APMatch != null) _APMatch.RefreshData();
            base.OnLoaded();
        }

        protected override void OnSaved()
        {
            if (_APMatch != null) _APMatch.RefreshData();
            base.OnSaved();
        }

        // Only a root object that is not being deleted does this work. Posting accounts are
        // ensured and the code is filled before PostPurchaseReturnToAPCN runs, so the object
        // handed over already carries both.
        protected override void OnSaving()
        {
            if (this.IsRoot() && !Session.IsObjectMarkedDeleted(this))
            {
                foreach (var item in PurchaseReturnDetailsCollection)
                {
                    if (item.Stock != null) item.EnsurePostingAccount();
                }

                // A code is generated only when blank, from a series keyed on the return date and
                // project. A user-typed code is kept.
                if (string.IsNullOrEmpty(PurchaseReturnCode))
                   PurchaseReturnCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, PurchaseReturnDate, Project);

                if (_APMatch != null) _APMatch.SyncMatchedData();

                // This reads APMatch rather than _APMatch, so the knockoff is built if needed and
                // every item is cleared even when the cache was never used.
                if (IsCancelled)
                {
                    foreach (var item in APMatch.KnockoffItems)
                    {
                        item.ClearMatch();
                    }
                }

                InheritanceHelper.PostPurchaseReturnToAPCN(Session, this);
            }
            base.OnSaving();
        }
        // The APCN is looked up by this document's own Id, so both records share one key.
        // Serial-number cleanup is skipped when Id is still empty.
        protected override void OnDeleting()
        {
            APCN apcn = Session.GetObjectByKey<APCN>(this.Id);
            if (apcn != null) apcn.Delete();
            if (Id != Guid.Empty)
            {
                XPCollection<StockOutSerialNo> Srlnmbers = new XPCollection<StockOutSerialNo>(Session,
                    new BinaryOperator(nameof(StockOutSerialNo.DocId), Id));
                Session.Delete(Srlnmbers);
            }
            base.OnDeleting();
        }
        // Example: a saved document's date moves from day A to day B. PostingDate becomes B and
        // DefaultTransactionDate becomes A. A later change to day C leaves DefaultTransactionDate
        // at A because it is no longer MinValue.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            if (propertyName == nameof(Creditor) || propertyName == nameof(PurchaseReturnDate))
            {
                if (propertyName == nameof(PurchaseReturnDate))
                {
                    PostingDate = PurchaseReturnDate;
                    if (!IsNew && DefaultTransactionDate == DateTime.MinValue) DefaultTransactionDate = (DateTime)oldValue;
                }


                // With no creditor, the local currency and default purchaser are used. Both rates
                // then come from the chosen currency's defaults, so Currency must not be null
                // here.
                if (propertyName == nameof(Creditor))
                {
                    Currency = Creditor == null ? Maint.Currencies.GetLocalCurrency(Session) : Creditor.Currency;
                    Purchaser = Creditor == null ? BO.AP.Purchasers.GetDefault(Session) : Creditor.Purchaser;
                    CurrencyRate = Currency.DefaultPurchaseRate;
                    ReverseRate = Currency.DefaultPurchaseReverseRate;
                }

                // Clearing the creditor stops here, so the period rate lookup and the deferred-VAT
                // copy are skipped.
                if (Creditor == null) return;
                bool NewObj = Session.IsNewObject(this);
                // The period rate applies only to new objects outside load and save, in a foreign
                // currency, with a set date. Example: the default rate is 4.2 and the period
                // lookup returns 0, so 4.2 is kept. A lookup of 4.35 replaces it.
                if (NewObj && !IsLoading && !IsSaving && Currency.IsForeign && PurchaseReturnDate != DateTime.MinValue)
                {
                    decimal r = Currencies.GetPurchaseCurrencyRateByPeriod(Session, Currency.Id, PurchaseReturnDate);
                    if (r > 0) CurrencyRate = r;
                }
                // Only new documents take the creditor's deferred-VAT flag, and only on a creditor
                // change. Saved documents keep their own value.
                if (NewObj && propertyName == nameof(Creditor)) IsDeferredVAT = Creditor.IsDeferredVAT;
            }

            // UnmatchAmount depends on NetTotalAmount, so a change event is raised to make bound
            // views re-read the calculated value.
            if (propertyName == nameof(NetTotalAmount))
            {
                RaisePropertyChangedEvent(nameof(UnmatchAmount));
            }
        }

        // A null creditor yields empty strings here, while ClearCompanyInfo sets nulls and also
        // clears Creditor. Neither method touches the delivery fields.
        public void LoadCompanyInfo()
        {
            CreditorName = (Creditor == null) ? string.Empty : Creditor.CompanyName;
            Address1 = (Creditor == null) ? string.Empty : Creditor.Address1;
            Address2 = (Creditor == null) ? string.Empty : Creditor.Address2;
            Address3 = (Creditor == null) ? string.Empty : Creditor.Address3;
            Address4 = (Creditor == null) ? string.Empty : Creditor.Address4;
            Attention = (Creditor == null) ? string.Empty : Creditor.ContactPerson;
            Fax = (Creditor == null) ? string.Empty : Creditor.FaxNo1;
            Phone = (Creditor == null) ? string.Empty : Creditor.PhoneNo1;
        }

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

        // Each entry already ends with a space before joining. Example: two matches give "PI1 (d1)
        // , PI2 (d2) ". No matches give an empty string.
        [VisibleInListView(false)]
        [NonPersistent]
        public string KnockOffItemsInfo
        {
            get
            {
                string[] infos = MatchedData.Select(dtl => $"{dtl.PayForCode} ({dtl.PayForDocDate.ToShortDateString()}) ").ToArray();
                return string.Join(", ", infos);
            }
        }

        // The knockoff helper wraps this document and MatchedData, and it is refreshed once on
        // creation.
        [EditorAlias("DetailProperty")]
        [VisibleInListView(false)]
        [NonPersistent]
        public APKnockoff APMatch
        {
            get
            {
                if (_APMatch == null)
                {
                    _APMatch = new APKnockoff(this, MatchedData);
                    _APMatch.RefreshData();
                }
                return _APMatch;
            }
        }

        // Matched rows are those whose PaymentId equals this document's Id. The collection is
        // created once and cached, so later Id changes do not re-filter it.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SerializationStrategy(SerializeStrategy.NonPersistent)]
        public XPCollection<APMatchedData> MatchedData
        {
            get
            {
                if (_MatchedData == null)
                    _MatchedData = new XPCollection<APMatchedData>(Session, new BinaryOperator("PaymentId", this.Id));

                return _MatchedData;
            }
        }

        // These mappings expose the code, the date (readable and writable) and the creditor name
        // under the generic document interfaces.
        string IDocBase.DocCode => PurchaseReturnCode;
        DateTime IDocDate.DocDate
        {
            get => PurchaseReturnDate;
            set => PurchaseReturnDate = value;
        }
        string IDocBase.Description => CreditorName;

        public TableType[] TableTypes()
        {
            return new[] { TableType.PurchaseReturns, TableType.PurchaseReturnDetails };
        }

        // Only lines with a stock item, a UOM and a nonzero quantity are posted. Negative
        // quantities pass this filter.
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return PurchaseReturnDetailsCollection.Where(o => o.Stock != null && o.UOM != null && o.Qty != 0).ToArray();
        }

        #region Properties
        // The code must be unique across purchase returns. The auto-code series is drawn from the
        // APCN table's CNCode column, keyed on PostingDate and Project.
        [Size(30)]
        [Indexed(Name = "UQ_PurchaseReturns_PurchaseReturnCode", Unique = true)]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [AutoDocCode(TableName = nameof(APCN), CodeField = "CNCode", DateField = nameof(PostingDate), ProjectField = nameof(Project))]
        [ImmediatePostData]
        [NonCloneable]
        [ExcelTemplateMember]
        public string PurchaseReturnCode
        {
            get => fPurchaseReturnCode;
            set => SetPropertyValue(nameof(PurchaseReturnCode), ref fPurchaseReturnCode, value);
        }


        [EditorAlias("DocDatePropertyEditor")]
        [ImmediatePostData]
        [NonCloneable]
        [ExcelTemplateMember]
        public DateTime PurchaseReturnDate
        {
            get => fPurchaseReturnDate;
            set => SetPropertyValue(nameof(PurchaseReturnDate), ref fPurchaseReturnDate, value);
        }

        [ExcelTemplateMember]
        public string CreditorName
        {
            get => fCreditorName;
            set => SetPropertyValue(nameof(CreditorName), ref fCreditorName, value);
        }

        public string Attention
        {
            get => fAttention;
            set => SetPropertyValue(nameof(Attention), ref fAttention, value);
        }

        [Size(100)]
        public string Phone
        {
            get => fPhone;
            set => SetPropertyValue(nameof(Phone), ref fPhone, value);
        }

        [Size(100)]
        public string Fax
        {
            get => fFax;
            set => SetPropertyValue(nameof(Fax), ref fFax, value);
        }

        [Size(50), ExcelTemplateMember]
        public string ReferenceNo
        {
            get => fReferenceNo;
            set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value);
        }

        [Size(20), ExcelTemplateMember]
        public string CreditorCNNo
        {
            get => fCreditorCNNo;
            set => SetPropertyValue(nameof(CreditorCNNo), ref fCreditorCNNo, value);
        }

        [Size(50)]
        public string Ref1
        {
            get => fRef1;
            set => SetPropertyValue(nameof(Ref1), ref fRef1, value);
        }

        [Size(50)]
        public string Ref2
        {
            get => fRef2;
            set => SetPropertyValue(nameof(Ref2), ref fRef2, value);
        }

        [Size(50)]
        public string Remark1
        {
            get => fRemark1;
            set => SetPropertyValue(nameof(Remark1), ref fRemark1, value);
        }

        [Size(50)]
        public string Remark2
        {
            get => fRemark2;
            set => SetPropertyValue(nameof(Remark2), ref fRemark2, value);
        }

        [Size(50)]
        public string DeliverContact
        {
            get => fDeliverContact;
            set => SetPropertyValue(nameof(DeliverContact), ref fDeliverContact, value);
        }

        [Size(100)]
        public string DeliverPhone
        {
            get => fDeliverPhone;
            set => SetPropertyValue(nameof(DeliverPhone), ref fDeliverPhone, value);
        }

        [Size(100)]
        public string DeliverFax
        {
            get => fDeliverFax;
            set => SetPropertyValue(nameof(DeliverFax), ref fDeliverFax, value);
        }

        // Not editable in the UI and not cloned. When true it adds Received to GetObjectStatus.
        [NonCloneable, DevExpress.Xpo.DisplayName("Received")]
        [ModelDefault("AllowEdit", "False")]
        [VisibleInListView(false)]
        public bool IsReceived
        {
            get => fIsReceived;
            set => SetPropertyValue(nameof(IsReceived), ref fIsReceived, value);
        }

        // Checked by required-field, posting-period and cutoff rules. It follows
        // PurchaseReturnDate whenever that date changes, but it can be edited apart from it
        // afterwards.
        [NonCloneable]
        [RuleRequiredField]
        [RulePostingPeriod]
        [RuleCutoffDate]
        [ExcelTemplateMember]
        public DateTime PostingDate
        {
            get => fPostingDate;
            set => SetPropertyValue(nameof(PostingDate), ref fPostingDate, value);
        }

        // Only active cost centres are offered. The reference is stored in the CostCentreId
        // column.
        [RuleCompulsorySelectCostCentre]
        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get => fCostCentre;
            set => SetPropertyValue(nameof(CostCentre), ref fCostCentre, value);
        }

        public string Address1
        {
            get => fAddress1;
            set => SetPropertyValue(nameof(Address1), ref fAddress1, value);
        }

        public string Address2
        {
            get => fAddress2;
            set => SetPropertyValue(nameof(Address2), ref fAddress2, value);
        }

        public string Address3
        {
            get => fAddress3;
            set => SetPropertyValue(nameof(Address3), ref fAddress3, value);
        }

        public string Address4
        {
            get => fAddress4;
            set => SetPropertyValue(nameof(Address4), ref fAddress4, value);
        }
        
        public string DeliverAddress1
        {
            get => fDeliverAddress1;
            set => SetPropertyValue(nameof(DeliverAddress1), ref fDeliverAddress1, value);
        }

        public string DeliverAddress2
        {
            get => fDeliverAddress2;
            set => SetPropertyValue(nameof(DeliverAddress2), ref fDeliverAddress2, value);
        }

        public string DeliverAddress3
        {
            get => fDeliverAddress3;
            set => SetPropertyValue(nameof(DeliverAddress3), ref fDeliverAddress3, value);
        }

        public string DeliverAddress4
        {
            get => fDeliverAddress4;
            set => SetPropertyValue(nameof(DeliverAddress4), ref fDeliverAddress4, value);
        }
      
        [ExcelTemplateMember]
        public string PurchaseInvoice
        {
            get => _PurchaseInvoice;
            set => SetPropertyValue(nameof(PurchaseInvoice), ref _PurchaseInvoice, value);
        }
        [ExcelTemplateMember]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        public string Reason
        {
            get => _Reason;
            set => SetPropertyValue(nameof(Reason), ref _Reason, value);
        }
        // Only lines whose SerialNoCol is not empty are checked. Each one's SerialNumber is split
        // on commas and one StockOutSerialNo query runs per line, returning true at the first hit.
        [ImmediatePostData, Browsable(false)]
        public bool IsSerialNoInUsed
        {
            get 
            {
                var srlnos = PurchaseReturnDetailsCollection.Where(o => !string.IsNullOrEmpty(o.SerialNoCol)).Select(o => o.SerialNumber);
                foreach (var item in srlnos)
                {
                    string[] srlnmbers = item.Split(',');
                    if (Session.Query<StockOutSerialNo>().Where(a=> srlnmbers.Contains(a.SerialNo)).Any()) return true;
                }              
                return false;
            }
        }
        // Aggregated, so detail lines belong to this document and are deleted with it.
        [Aggregated, Association("PurchaseReturnDetailsReferencesPurchaseReturns", typeof(PurchaseReturnDetails)), ExcelTemplateMember]
        public XPCollection<PurchaseReturnDetails> PurchaseReturnDetailsCollection => GetCollection<PurchaseReturnDetails>(nameof(PurchaseReturnDetailsCollection));

        #endregion

        Guid IGLPostingHistory.GetGLPostingDocumentId() => Id;

        // Returns a snapshot array, so later changes to the collection do not alter the returned
        // items.
        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            var arr = PurchaseReturnDetailsCollection.ToArray();
            return arr;
        }

        // Each flag is appended with a comma separator only when text already exists. Example:
        // base "Posted" with both flags gives "Posted, Received, SerialNoUsed". An empty base with
        // only Received gives "Received".
        public override string GetObjectStatus()
        {
            string value = base.GetObjectStatus();
            if (IsReceived) value += (value == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Received);
            if (IsSerialNoInUsed) value += (value == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.SerialNoUsed);
            return value;
        }

        #region IKnockoffObject and IAccountDoc
        // The creditor's GL account is the knockoff account. The knockoff amounts are the due
        // amounts in document and local currency.
        GLAccount IKnockoffObject.KnockoffAccount => Creditor?.GLAccount ?? null;
        Guid IKnockoffObject.KnockoffRefId => Id;
        IAccountDoc IKnockoffObject.Doc => this;
        decimal IKnockoffObject.Amount => DueAmount;
        decimal IKnockoffObject.AmountLocal => DueAmountLocal;
        // Posted as journal type CCN in the AP ledger, on the debit side against the creditor
        // account.
        string IAccountDoc.JournalType => "CCN";

        TranxType IAccountDoc.TransactionType => TranxType.AP;

        GLAccount IAccountDoc.GLAccount => Creditor == null ? null : Creditor.GLAccount;

        DRCR IAccountDoc.DRCR => DRCR.DR;

        Project IMasterProject.Project => Project;
        IList<IDetailProject> IMasterProject.Details => PurchaseReturnDetailsCollection.ToArray();

        CostCentre IMasterCostCentre.CostCentre => CostCentre;
        IList<IDetailCostCentre> IMasterCostCentre.Details => PurchaseReturnDetailsCollection.ToArray();

        StockLocations IMasterLocation.Location => StockLocation;
        IList<IDetailLocation> IMasterLocation.Details => PurchaseReturnDetailsCollection.ToArray();

        // Each detail line is returned as an ISerialNumber in a new list, so callers can change
        // the list without touching the collection.
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (PurchaseReturnDetailsCollection != null)
                {
                    List<ISerialNumber> doc = PurchaseReturnDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return doc;
                }
                else
                    return null;
            }
        }
        #endregion

        // Total of Payment across all matched rows. It is zero when nothing is matched.
        protected decimal MatchedAmount => MatchedData.Sum(o => o.Payment);

        // Computed by CurrencyCalculator and recalculated when NetTotalAmount changes. Example:
        // net 1000 + rounding 0.02 − withholding 20 − matched 300 = 680.02.
        [ImmediatePostData]
        [DevExpress.ExpressApp.DC.XafDisplayName("Unmatched Amount")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(CurrencyCalculator), "NetTotalAmount + RoundingAdjustment - WTaxTotalAmount - MatchedAmount", Dependencies = "NetTotalAmount")]
        [ModelDefault("AllowEdit", "false")]
        public decimal UnmatchAmount
        {
            get => _UnmatchAmount;
            set => SetPropertyValue(nameof(UnmatchAmount), ref _UnmatchAmount, value);
        }

        // True as soon as any detail line carries a tax code.
        bool Interfaces.ITaxableDoc.IsTaxable()
        {
            return PurchaseReturnDetailsCollection.Where(o => o.TaxCode != null).Count() > 0;
        }

        // Uses the first DocumentInfo entry that has a non-empty FirstCreatedUserId. Returns null
        // when the object is invalidated or no such entry exists.
        [Browsable(false)]
        public string RequestByUserId
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                {
                    return DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault()?.FirstCreatedUserId;
                }
                else
                    return null;
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [ExcelTemplateMember]
        public bool IsApproved
        {
            get => fIsApproved;
            set => SetPropertyValue(nameof(IsApproved), ref fIsApproved, value);
        }

        // Null unless the billing-approval module is enabled and at least one approval row has a
        // nonzero limit. Otherwise it is the sum of the limits of approved rows. Example: 5000
        // approved and 10000 pending gives 5000.
        [Browsable(false), NonPersistent]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                if (PurchaseReturnApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApproval, ModuleType.System)
                    && PurchaseReturnApprovalsCollection.Where(a => a.MaxAmountLimit != 0).Any())
                {
                    return PurchaseReturnApprovalsCollection.Where(o => o.IsApproved == true).Sum(o => o.MaxAmountLimit);
                }
                else return null;
            }
        }

        // True when the approval module is enabled and any approval row is approved. This drives
        // the class-level Appearance rule that locks the document.
        [VisibleInDetailView(false), VisibleInListView(false)]
        [NonPersistent]
        public bool HasApproved
        {
            get
            {
                if (PurchaseReturnApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApproval, ModuleType.System))
                {
                    foreach (var item in PurchaseReturnApprovalsCollection)
                    {
                        if (item.IsApproved) return true;
                    }
                }
                return false;
            }
        }

        // Mirrors HasApproved but looks for any rejected approval row.
        [VisibleInDetailView(false), VisibleInListView(false)]
        [NonPersistent]
        public bool HasRejected
        {
            get
            {
                if (PurchaseReturnApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApproval, ModuleType.System))
                {
                    foreach (var item in PurchaseReturnApprovalsCollection)
                    {
                        if (item.IsRejected) return true;
                    }
                }
                return false;
            }
        }

        // Evaluated through its PersistentAlias, so it returns HasRejected's value in a form
        // usable in criteria.
        [PersistentAlias(nameof(HasRejected))]
        [Browsable(false)]
        public bool IsRejected => (bool)this.EvaluateAlias(nameof(IsRejected));

        // Approval rows are owned by the document, are not copied when it is cloned, and belong to
        // the billing-approval module.
        [Aggregated, Association("PurchaseReturnApprovalsReferencesPurchaseReturns", typeof(PurchaseReturnApprovals))]
        [SysaVelModule2Member(ModuleValue2.BillingApproval)]
        [NonCloneable]
        public XPCollection<PurchaseReturnApprovals> PurchaseReturnApprovalsCollection => GetCollection<PurchaseReturnApprovals>(nameof(PurchaseReturnApprovalsCollection));


        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails => PurchaseReturnApprovalsCollection;

        // Runs only when no approvals exist yet, so existing rows are never replaced. The query
        // ranks approvers within each level for this table, default approvers first and then by
        // user id, and keeps rank 1. The result is one row per level, ordered by level.
        void IBillingApprovalControl.GetDefaultApprover()
        {
            if (PurchaseReturnApprovalsCollection.Count == 0)
            {
                String statment =
                               String.Format(@"SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver WHERE Rank = 1 AND TableId = {0} Order By Level",
                                             (int)TableType.PurchaseReturns);

                var resultset = Session.ExecuteQuery(statment);
                PurchaseReturnApprovals newApprovals = null;
                Guid newGuid = Guid.Empty;
                // Columns are read by position: 0 is Level, 1 is ApproverUserID and 2 is
                // MaxAmountLimit, in the order the SELECT lists them.
                foreach (var row in resultset.ResultSet[0].Rows)
                {
                    // A value that fails to parse leaves newGuid as Guid.Empty and amount as zero,
                    // because TryParse assigns the default on failure.
                    Guid.TryParse(row.Values[1].ToString(), out newGuid);
                    decimal amount = 0.0m;
                    decimal.TryParse(row.Values[2].ToString(), out amount);
                    newApprovals = new PurchaseReturnApprovals(Session, newGuid);
                    newApprovals.Level = (int)row.Values[0];
                    newApprovals.MaxAmountLimit = amount;
                    PurchaseReturnApprovalsCollection.Add(newApprovals);
                }
            }
        }

        // The knockoff used for payments is the same lazily built APMatch instance.
        Knockoff IKnockoffPayment.KnockoffObj => APMatch;

        ICompany ISupportBatchEmail.Company => Creditor;

        string ISupportBatchEmail.Code=> PurchaseReturnCode;

        string IUniqueKey.GetCurrentCode()
        {
            return PurchaseReturnCode;
        }

        // Unlike OnSaving, this always overwrites the current code with the next one in the
        // series, even when a code is already set.
        void IUniqueKey.GetNextCode()
        {
            this.PurchaseReturnCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, PurchaseReturnDate, Project);
        }

        // Table, column and property names are given as literals, so they must match the class and
        // PurchaseReturnCode if either is renamed.
        string IUniqueKey.TableName => "PurchaseReturns";

        string IUniqueKey.DocCodeColumnName => "PurchaseReturnCode";

        string IUniqueKey.DocCodePropertyName => "PurchaseReturnCode";

        // Shown only for the EPR module and country PH. New documents copy it from the creditor
        // when the creditor is set.
        [ExcelTemplateMember(Index = 30)]
        [VisibleInListView(false)]
        [DevExpress.Xpo.DisplayName("Deferred VAT")]
        [SysaVelModule1Member(ModuleValue.EPR)]
        [ImmediatePostData]
        [CountryAttribute("PH")]
        public bool IsDeferredVAT
        {
            get => _IsDeferredVAT;
            set => SetPropertyValue(nameof(IsDeferredVAT), ref _IsDeferredVAT, value);
        }

        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems => PurchaseReturnDetailsCollection.ToArray();

        // Sums LocalOneCentsDiff across all detail lines, each treated as an IAccountDetailItem.
        decimal IAccountDoc.TotalLocalOneCentsDiff => DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff);
    }
}
