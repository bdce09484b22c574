/*
 * Models a sales debit note as a persistent XPO object that copies itself into a matching ARDN
 * receivables record on each root save. It also restricts edits once that record has been matched
 * (knocked off) against other documents. OnChanged fills currency, salesperson, rates and deferred
 * VAT from the debtor and date, and OnSaving clears stale matches, assigns a code if blank and
 * posts to ARDN. knockoffHelper, the _old* fields and each detail's Old* values hold snapshots
 * taken in ReadKnockoffObjectValues and refreshed from ARDN in OnSaved; the knockoff validation
 * rules compare current values against them, so snapshots must be read before editing. Detail
 * lines feed the stock, project, cost-centre, location, tax, serial-number and points interfaces,
 * and the approvals collection drives approval state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Model;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.Base;
using PelriNo.BO.Stock;
using PelriNo.BO.SerialNumber;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using PelriNo.BO.SharedPart;
using PelriNo.BO.BillingApprovalControl;
using PelriNo.Sys.Attributes;
using PelriNo.BO.PointManagement;
using IUniqueKey = PelriNo.Interfaces.IUniqueKey;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Sales
{
    /// <summary>
    /// The object-exists rule rejects a save when another ARDN record with a different Id already
    /// has this DNCode as its DocCode. The appearance rule disables every item, including approvals
    /// and notes, as soon as HasApproved turns true.
    /// </summary>
    [SysaVelStarterPackModule]
    [SysaVelModule(ModuleValue.SalesDebitNote)]    
    [NavigationItem("Sales")]
    [VisibleInReports()]
    [System.ComponentModel.DisplayName("Sales Debit Notes"), ImageName("BO_Note")]
    [FriendlyKeyProperty("DNCode")]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[DNDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[DNDate] >= LocalDateTimeThisWeek() AND [DNDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[DNDate] >= LocalDateTimeThisMonth() AND [DNDate] < LocalDateTimeNextMonth()")]
    [XafDefaultProperty("DNCode")]
    [DefaultClassOptions]
    [Appearance("HasApproved", "HasApproved = true", Enabled = false, TargetItems = "*;SalesDNApprovalsCollection;Notes")]   
    [DevExpress.ExpressApp.Model.ModelDefault("IsCloneable", "true")]
    [RuleObjectExists("Id != '@This.Id' And DocCode = '@This.DNCode'", LooksFor = typeof(ARDN), SkipNullOrEmptyValues = true, InvertResult = true, CustomMessageTemplate = "Customer Debit Note '{DNCode}' already exists.")]    
    [SalesPermissions] [ManagerPermissions("Navigate;Read")]
    [OnlineVideo(typeof(SalesDN))]
    public class SalesDN : SalesBaseObject, IDocBase, IDocDate, IUserDefineField, IStockDocBase,
        ISupportStockPosting, IGLPostingHistory, IMultiLocation, ICancellable,
        IMasterProject, IMasterCostCentre, ISerialNumberDoc, ISerialNumberDocStockOut, IDebtorCreditControl, ICreditControl,
        ITaxableDoc, IMasterLocation, IKnockoffObjectValidator, ISupportDocBase, IDeferredVAT, IBillingApprovalControl
        , IRecurring, ISupportBatchEmail, ISupportGroupFooter, IAfterKnockoffControl
        , IUniqueKey
    {
        public SalesDN(Session session) : base(session)
        {
        }

        private DateTime fDNDate;

        // The base class looks up the document date by this string, so it must match the DNDate
        // property name exactly.
        protected override string DocDatePropertyName
        {
            get { return "DNDate"; }
        }
        // Holds the date the note had before its first DNDate edit in this instance; it stays
        // MinValue for new notes and until the date changes.
        [NonPersistent]
        [Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        protected override System.Collections.IList DetailsCollection
        {
            get { return this.SalesDNDetailsCollection; }
        }

        // Cache for AllowChangeDetailItemAfterKnockoff; null means not yet computed. Once set it
        // is never cleared in this class.
        private Nullable<bool> allowChangeDetailItemAfterKnockoff = null;
        
        // Keeps the original ARDN values against which knockoff changes are detected; filled by
        // ReadKnockoffObjectValues and OnSaved.
        private PayForObjectValidationHelper<ARMatchedData> knockoffHelper = new PayForObjectValidationHelper<ARMatchedData>();

        // Header snapshots taken by ReadKnockoffObjectValues for the PH checks. Until that call
        // they hold false or null, so any non-empty reference, title or project compares as
        // changed.
        private bool _oldDeferredVAT;
        private string _oldReferenceNo;
        private string _oldTitle;
        private Project _oldProject;

        // Loaded by reference through PointSetting.CanComputePoints so a found setting can be
        // reused on later calls.
        private PointSetting pointSetting = null;
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        // Lazily builds an XPCollection of ARMatchedData whose PayForId equals this note's Id and
        // caches it. The PH checks call Reload before counting so they see current matches, while
        // CreditRequired uses whatever is already loaded.
        [Aggregated()]
        [DevExpress.ExpressApp.CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        [VisibleInDetailView(false)]
        [SerializationStrategy(SerializeStrategy.OIDs)]
        public XPCollection<ARMatchedData> MatchedDataCollection
        {
            get
            {
                if (_MatchedDataCollection == null)
                    _MatchedDataCollection = new XPCollection<ARMatchedData>(Session, new BinaryOperator("PayForId", Id));
                return _MatchedDataCollection;
            }
        }
        private XPCollection<ARMatchedData> _MatchedDataCollection;

        // Takes the snapshot used by the knockoff rules: header fields, the ARDN original values
        // (only when ARDN exists) and, for saved notes, each detail line's originals, which later
        // appear as OldStock, OldDescription and OldTaxCode. Call it before the user edits, or the
        // comparisons run against stale or default values.
        public void ReadKnockoffObjectValues()
        {
            var poDN = Session.GetObjectByKey<ARDN>(Id);
            _oldDeferredVAT = IsDeferredVAT;
            _oldReferenceNo = ReferenceNo;
            _oldTitle = Title;
            _oldProject = Project;
            if (poDN != null)
                this.knockoffHelper.ReadOriginalValues(poDN);
            if (!Session.IsNewObject(this))
                this.SalesDNDetailsCollection.ToList().ForEach(a => a.ReadOriginalValues());
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Skipping loading and saving keeps values read from or written to the database from
            // triggering defaults that would overwrite stored data.
            if (!IsLoading && !IsSaving)
            {
                if (propertyName == "Debtor" || propertyName == "DNDate")
                {
                    // Only the first date change on an existing note is recorded. Example: a note
                    // saved with 1 March is changed to 5 March and then to 9 March;
                    // DefaultTransactionDate stays 1 March.
                    if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "DNDate")
                        DefaultTransactionDate = (DateTime)oldValue;
                    if (propertyName == "Debtor" )
                    {
                        // With no debtor, the local currency and default salesperson are used. The
                        // rates are then reset from that currency's defaults, which discards any
                        // rate typed earlier.
                        this.Currency = this.Debtor == null ? Currencies.GetLocalCurrency(this.Session) : this.Debtor.Currency;
                        this.SalesPerson = this.Debtor == null ? SalesPersons.GetDefault(this.Session) : this.Debtor.SalesPerson;
                        this.CurrencyRate = this.Currency.DefaultSalesRate;
                        this.ReverseRate = this.Currency.DefaultSalesReverseRate;
                    }
                    // Returning here is harmless for the SalesInvoice branch, because this block
                    // only runs for Debtor or DNDate changes.
                    if (this.Debtor == null) return;

                    bool isNew = this.Session.IsNewObject(this);

                    // Only new notes in a foreign currency with a set date look up a rate for the
                    // period. A looked-up rate of zero or below keeps the default rate set above.
                    if (isNew && this.Currency.IsForeign && !IsLoading && !IsSaving && DNDate != DateTime.MinValue)
                    {
                        decimal theRate = Currencies.GetSalesCurrencyRateByPeriod(Session, this.Currency.Id, DNDate);
                        if (theRate > 0)
                            CurrencyRate = theRate;
                    }
                    
                    // Deferred VAT is copied only when the debtor changes on a new note, so a date
                    // change does not undo the user's choice.
                    if (isNew && propertyName == "Debtor")
                        this.IsDeferredVAT = this.Debtor.IsDeferredVAT;
                }
                // RefSalesInv keeps the invoice code as plain text, and clearing the invoice
                // clears it too.
                if(propertyName == "SalesInvoice") {
                    if(SalesInvoice!=null) {
                        RefSalesInv = SalesInvoice.SalesInvoiceCode;
                    }
                    else {
                        RefSalesInv = null;
                    }
                }

            }
        }

        protected override void OnSaving()
        {
            
            // Posting runs only for notes not marked deleted and for which
            // ObjectSpaceHelper.IsRoot returns true; otherwise only the base save runs.
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                ARDN poDN = Session.GetObjectByKey<ARDN>(Id);
                if (poDN != null)
                {
                    // Existing matches are cleared when the helper reports that the ARDN values
                    // moved away from their originals. No detail list is passed here, unlike in
                    // the validation rules.
                    if (this.knockoffHelper.IsClearKnockoffNeeded(this.Session, poDN) ||
                        this.knockoffHelper.IsPropertyChangedAfterKnockoff(
                            this.Session,
                            poDN, null))
                    {
                        this.knockoffHelper.ClearKnockoff(this.Session, poDN);
                    }
                }

                // Each line with a stock item has its posting account ensured before the note is
                // posted.
                foreach (var soDNDetails in this.SalesDNDetailsCollection)
                {
                    if (soDNDetails.Stock != null)
                    {
                        soDNDetails.EnsurePostingAcount();
                    }
                }
                // A code is generated only when DNCode is blank, using the date and project, so a
                // code the user entered is kept.
                if (String.IsNullOrEmpty(DNCode))
                    DNCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, DNDate, Project);
                // Posting comes after code assignment so the ARDN record is written with the final
                // code.
                InheritanceHelper.PostSalesDNToARDN(this);
            }
            base.OnSaving();
        }

        protected override void OnDeleting()
        {
            // Removes the linked ARDN record and every StockOutSerialNo whose DocId is this note.
            // The Guid.Empty check skips the serial query for a note that never got an Id.
            ARDN poDN = Session.GetObjectByKey<ARDN>(Id);
            if (poDN != null)
                poDN.Delete();

            if (Id != Guid.Empty)
            {
                var sOut = new XPCollection<StockOutSerialNo>(Session, new BinaryOperator("DocId", Id));
                Session.Delete(sOut);
            }
            base.OnDeleting();
        }

        protected override void OnSaved()
        {
            // Re-reading ARDN originals after the save makes the next knockoff comparison start
            // from the saved state.
            ARDN poDN = Session.GetObjectByKey<ARDN>(Id);
            if (poDN != null)
                knockoffHelper.ReadOriginalValues(poDN);

            base.OnSaved();
            // The saved net total is stored for credit control and served through
            // IDebtorCreditControl.PreviousNetTotalAmount.
            fPreviousNetTotalAmount = NetTotalAmount;
        }

        // A unique index of up to 30 characters. NonCloneable makes a clone start blank, so
        // OnSaving gives it a new code.
        [Size(30), Indexed(Name = "UQ_SalesDN_DNCode", Unique = true)]
        [DisplayName("DN #"), ExcelTemplateMember()]
        [EditorAlias("SysaVelAutoCodeEditor"), ImmediatePostData, NonCloneable()]
        [AutoDocCode(CodeField = "DNCode", DateField = "DNDate", TableName = "ARDN", ProjectField = "Project")]
        public string DNCode
        {
            get { return fDNCode; }
            set { SetPropertyValue("DNCode", ref fDNCode, value); }
        }
        private string fDNCode;

        // Validated by the posting-period and cutoff-date rules. NonCloneable leaves the date of a
        // clone to be set afresh.
        [DisplayName("Date"), VisibleInLookupListView(true), ExcelTemplateMember()]
        [RulePostingPeriod()]
        [EditorAlias("DocDatePropertyEditor"), ImmediatePostData, NonCloneable()]
        [RuleCutoffDate()]
        public DateTime DNDate
        {
            get { return fDNDate; }
            set { SetPropertyValue("DNDate", ref fDNDate, value); }
        }

        // Stored in the SalesInvoiceId column; setting it also updates RefSalesInv through
        // OnChanged.
        [Persistent("SalesInvoiceId")]
        [DisplayName("For INV")]
        public SalesInvoices SalesInvoice
        {
            get { return _SalesInvoice; }
            set { SetPropertyValue("SalesInvoice", ref _SalesInvoice, value); }
        }
        private SalesInvoices _SalesInvoice;

        // Hidden and read-only; it is kept in step with SalesInvoice by OnChanged.
        [DisplayName("Ref Sales Invoice Code"), Size(30), VisibleInDetailView(false), VisibleInListView(false), ModelDefault("AllowEdit", "false"), NonCloneable()]
        [Persistent("RefSalesInv")]
        public string RefSalesInv
        {
            get { return _RefSalesInv; }
            set { SetPropertyValue("RefSalesInv", ref _RefSalesInv, value); }
        }
        private string _RefSalesInv;

        [ExcelTemplateMember()]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        public string Reason
        {
            get { return _Reason; }
            set { SetPropertyValue("Reason", ref _Reason, value); }
        }
        // Net total as of the last save in this instance; it stays 0 until OnSaved runs or credit
        // control sets it.
        private decimal fPreviousNetTotalAmount;
        private string _Reason;

        // Aggregated, so the detail lines are saved and deleted together with the note.
        [Association("SalesDNDetailsReferencesSalesDN", typeof(SalesDNDetails)), Aggregated()]
        [ExcelTemplateMember()]
        public XPCollection<SalesDNDetails> SalesDNDetailsCollection
        {
            get { return GetCollection<SalesDNDetails>("SalesDNDetailsCollection"); }
        }

        // For saved notes this is worked out once: true unless ARDN is matched and the
        // AllowModifyAfterKnockOff system setting is false. New notes skip the lookup and get
        // true. The result stays cached in allowChangeDetailItemAfterKnockoff for this instance.
        [NonPersistent, Browsable(false)]
        public bool AllowChangeDetailItemAfterKnockoff
        {
            get
            {
                if (!Session.IsNewObject(this) && !this.allowChangeDetailItemAfterKnockoff.HasValue)
                {
                    var poDN = Session.GetObjectByKey<ARDN>(this.Id);
                    bool isMatched = this.knockoffHelper.IsMatched(this.Session, poDN);

                    bool allowModifyAfterKnockOff =
                        SystemData.GetSystemData(this.Session, "AllowModifyAfterKnockOff", false);
                    allowChangeDetailItemAfterKnockoff = !isMatched || allowModifyAfterKnockOff;
                    return allowChangeDetailItemAfterKnockoff.HasValue ? allowChangeDetailItemAfterKnockoff.Value : true;
                }
                else
                {
                    return allowChangeDetailItemAfterKnockoff.HasValue ? allowChangeDetailItemAfterKnockoff.Value : true;
                }
            }
        }

        // Stored through GetPropertyValue/SetPropertyValue without a backing field; hidden from
        // views and not cloned.
        [VisibleInListView(false),VisibleInDetailView(false)]
        [NonCloneable()]
        public decimal TotalPaid
        {
            get 
            {
                return GetPropertyValue<decimal>("TotalPaid"); 
            }
            set
            {
                SetPropertyValue("TotalPaid", value);
            }
        }

        // Computed on each read. Example: DueAmount 1000, TotalPaid 300 and WTaxTotalAmount 50
        // give 650.
        [NonPersistent]
        [VisibleInDetailView(false),VisibleInListView(false)]
        public decimal Outstanding
        {
            get { return this.DueAmount - this.TotalPaid - this.WTaxTotalAmount; }
        }
                
        string IDocBase.DocCode
        {
            get { return this.DNCode; }
        }

        DateTime IDocDate.DocDate
        {
            get { return DNDate; }
            set { DNDate = value; }
        }

        string IDocBase.Description
        {
            // The debtor's name serves as the document description.
            get { return DebtorName; }
        }
        
        #region IUserDefineField Members

        // User-defined fields apply to both the header table and the detail table.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.SalesDN, TableType.SalesDNDetails };
        }

        #endregion

        #region ISupportStockPosting Members

        // Only lines with a stock item, a UOM and a non-zero quantity are posted to stock;
        // negative quantities are still included.
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return this.SalesDNDetailsCollection.Where(o => o.Stock != null && o.UOM != null && o.Qty != 0).ToArray<SalesDNDetails>();
        }

        #endregion
        #region IGLPostingHistory Members

        Guid IGLPostingHistory.GetGLPostingDocumentId()
        {
            return Id;
        }

        #endregion
        #region StockGetItemBase Members

        // Both inventory and sales views return every line without the filter used for stock
        // posting.
        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            IInventoryDetailItem[] returnedItme = SalesDNDetailsCollection.ToArray<SalesDNDetails>();
            return returnedItme;
        }

        protected override ICollection<IStockSalesItem> GetStockSalesItems()
        {
            return SalesDNDetailsCollection.ToArray<SalesDNDetails>();
        }
        #endregion

        // A validation rule on Save and Delete that blocks the action when false. For saved PH
        // notes that have matches while the AllowModifyAfterKnockOff setting is off, any change in
        // deferred VAT, reference, title, project or a line's stock, description or tax code
        // blocks the action. New notes always pass.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", CustomMessageTemplate = "Customer Debit Note '{DNCode}' is already knocked-off. Modification is not allowed.")]
        public bool AllowModifyAfterKnockoff
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    if (GlobalData.CountryCode == "PH")
                    {
                        this.MatchedDataCollection.Reload();
                        if (this.MatchedDataCollection.Count > 0 && !SystemData.GetSystemData(this.Session, "AllowModifyAfterKnockOff", false))
                        {
                            if (this._oldDeferredVAT != this.IsDeferredVAT)
                                return false;
                            if (this._oldReferenceNo != this.ReferenceNo)
                                return false;
                            if (this._oldTitle != this.Title)
                                return false;
                            if (this._oldProject != this.Project)
                                return false;
                            foreach (var detail in this.SalesDNDetailsCollection)
                            {
                                if (detail.OldStock != detail.Stock)
                                    return false;
                                if (detail.OldDescription != detail.Description)
                                    return false;
                                if (detail.OldTaxCode != detail.TaxCode)
                                    return false;
                            }
                        }
                    }
                    // The getter writes the current totals, cancel flag, code, rate, debtor and
                    // dates onto the ARDN object in the session, so the helper compares the
                    // would-be values against ARDN's originals.
                    ARDN poDN = Session.GetObjectByKey<ARDN>(this.Id);
                    poDN.NetTotalAmount = this.NetTotalAmount;
                    poDN.NetTotalAmountLocal = this.NetTotalAmountLocal;
                    poDN.IsCancelled = this.IsCancelled;
                    poDN.DocCode = this.DNCode;
                    poDN.CurrencyRate = this.CurrencyRate;
                    poDN.Debtor = this.Debtor;
                    poDN.DocDate = this.DNDate;
                    poDN.TaxDate = this.TaxDate;
                    poDN.TotalServiceAmount = this.TotalServiceAmount;
                    var isChanged =
                        this.knockoffHelper.IsClearKnockoffNeeded(this.Session, poDN) ||
                        this.knockoffHelper.IsPropertyChangedAfterKnockoff(
                        this.Session,
                        poDN,
                        this.SalesDNDetailsCollection.ToList<AccountSalesDetailBaseObject>());
                    // When the helper reports a change, the outcome depends only on the
                    // AllowModifyAfterKnockOff setting.
                    if (isChanged)
                    {
                        bool allowModifyAfterKnockOff = SystemData.GetSystemData(this.Session, "AllowModifyAfterKnockOff", false);
                        if (!allowModifyAfterKnockOff)
                            return false;
                    }
                }
                return true;
            }
        }

        // A save warning that runs the same checks as AllowModifyAfterKnockoff but only when the
        // AllowModifyAfterKnockOff setting is on. Where that rule blocks, this one warns that
        // matches will be cleared; InvertResult turns a true result into the warning.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", InvertResult = true, CustomMessageTemplate = "{DNCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool ClearMatchedNeeded
        {
            get
            {
                if (!Session.IsNewObject(this) && SystemData.GetSystemData(this.Session, "AllowModifyAfterKnockOff", false))
                {
                    if (GlobalData.CountryCode == "PH" && !Session.IsNewObject(this))
                    {
                        this.MatchedDataCollection.Reload();
                        if (this.MatchedDataCollection.Count > 0)
                        {
                            if (this._oldDeferredVAT != this.IsDeferredVAT)
                                return true;
                            if (this._oldReferenceNo != this.ReferenceNo)
                                return true;
                            if (this._oldTitle != this.Title)
                                return true;
                            if (this._oldProject != this.Project)
                                return true;
                            foreach (var detail in this.SalesDNDetailsCollection)
                            {
                                if (detail.OldStock != detail.Stock)
                                    return true;
                                if (detail.OldDescription != detail.Description)
                                    return true;
                                if (detail.OldTaxCode != detail.TaxCode)
                                    return true;
                            }
                        }
                    }
                    // It writes the same current values onto ARDN before asking the helper, just
                    // as AllowModifyAfterKnockoff does.
                    ARDN poDN = Session.GetObjectByKey<ARDN>(this.Id);
                    poDN.NetTotalAmount = this.NetTotalAmount;
                    poDN.NetTotalAmountLocal = this.NetTotalAmountLocal;
                    poDN.IsCancelled = this.IsCancelled;
                    poDN.DocCode = this.DNCode;
                    poDN.CurrencyRate = this.CurrencyRate;
                    poDN.Debtor = this.Debtor;
                    poDN.DocDate = this.DNDate;
                    poDN.TaxDate = this.TaxDate;
                    poDN.TotalServiceAmount = this.TotalServiceAmount;
                    var isChanged =
                        this.knockoffHelper.IsClearKnockoffNeeded(this.Session, poDN) ||
                        this.knockoffHelper.IsPropertyChangedAfterKnockoff(
                        this.Session,
                        poDN,
                        this.SalesDNDetailsCollection.ToList<AccountSalesDetailBaseObject>());

                    return isChanged;
                }
                return false;
            }
        }

        // A delete warning shown whenever the helper reports the ARDN record as matched.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Delete", InvertResult = true, CustomMessageTemplate = "{DNCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool IsDeletingMatched
        {
            get
            {
                ARDN poDN = Session.GetObjectByKey<ARDN>(Id);
                bool isMatched = knockoffHelper.IsMatched(Session, poDN);
                return isMatched;
            }
        }

        #region IMasterProject Members

        Project IMasterProject.Project
        {
            get { return this.Project; }
        }

        // Each interface view builds a new array of the detail lines on every read.
        IList<IDetailProject> IMasterProject.Details
        {
            get { return this.SalesDNDetailsCollection.ToArray<SalesDNDetails>(); }
        }

        #endregion
        #region CC
        CostCentre IMasterCostCentre.CostCentre { get { return this.CostCentre; } }

        IList<IDetailCostCentre> IMasterCostCentre.Details
        {
            get { return this.SalesDNDetailsCollection.ToArray<SalesDNDetails>(); }
        }

        #endregion

        #region IMasterLocation Members

        StockLocations IMasterLocation.Location
        {
            get { return this.StockLocation; }
        }

        IList<IDetailLocation> IMasterLocation.Details
        {
            get { return this.SalesDNDetailsCollection.ToArray<SalesDNDetails>(); }
        }

        #endregion

        // Returns every detail line as ISerialNumber in a new list per call; null is returned only
        // when the collection is null.
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (this.SalesDNDetailsCollection != null)
                {
                    var items = from o in this.SalesDNDetailsCollection select o;

                    var s = items.ToList<ISerialNumber>();
                    return s;
                }
                return null;
            }
        }

        #region ICreditControl Members

        // Foreign-currency notes use document-currency totals, and local ones use local totals.
        // Saved notes subtract the matched amounts. Example: foreign NetTotalAmount 500 with one
        // match of PayForDocNetTotalAmount 200 needs 300 of credit.
        decimal ICreditControl.CreditRequired
        {
            get
            {
                decimal creditReqd;

                if (this.Currency.IsForeign)
                    creditReqd = this.NetTotalAmount;
                else
                    creditReqd = this.NetTotalAmountLocal;
                if (!Session.IsNewObject(this))
                {
                    decimal paidAmt;
                    if (this.Currency.IsForeign)
                        paidAmt = MatchedDataCollection.Sum(o => o.PayForDocNetTotalAmount);
                    else
                        paidAmt = MatchedDataCollection.Sum(o => o.PayForAmountLocal);
                    creditReqd = creditReqd - paidAmt;
                }
                return creditReqd;

            }
        }

        #endregion

        #region IDebtorCreditControl Members

        decimal IDebtorCreditControl.PreviousNetTotalAmount
        {
            get
            {
                return fPreviousNetTotalAmount;
            }
            set
            {
                fPreviousNetTotalAmount = value;
            }
        }

        #endregion

        #region ITaxableDoc Members

        // The note counts as taxable when at least one line has a tax code.
        bool ITaxableDoc.IsTaxable()
        {
            return this.SalesDNDetailsCollection.Where(o => o.TaxCode != null).Count() > 0;
        }

        #endregion

        // Shown only for country PH, where it is defaulted from the debtor on new notes.
        [ExcelTemplateMember(Index=30),DisplayName("Deferred VAT"), ImmediatePostData, VisibleInListView(false)]
        [SysaVelModule1Member(ModuleValue.Philippines), Country("PH")]
        public bool IsDeferredVAT {
            get { return _IsDeferredVAT; }
            set { SetPropertyValue("IsDeferredVAT", ref _IsDeferredVAT, value); }
        }
        private bool _IsDeferredVAT;

        #region IDeferredVAT Members

        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems
        {
            get { return this.SalesDNDetailsCollection.ToArray<SalesDNDetails>(); }
        }

        #endregion
        
        // Returns the first non-empty FirstCreatedUserId in DocumentInfo. It gives null when the
        // object has been invalidated, when DocumentInfo is null or when no entry has a user.
        [Browsable(false)]
        public string RequestByUserId
        {
            get 
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                    return this.DocumentInfo?
                        .Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault()?.FirstCreatedUserId;
                else 
                    return null;
            }
           
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False"), ExcelTemplateMember()]
        public bool IsApproved
        {
            get { return fIsApproved; }
            set { SetPropertyValue("IsApproved", ref fIsApproved, value); }
        }
        private bool fIsApproved;

        // Applies only when the auto-approval module is enabled and at least one approver has a
        // non-zero limit; it then sums the limits of approved approvers. Example: limits of 1000
        // (approved) and 5000 (pending) give 1000. Otherwise it returns null.
        [NonPersistent]
        [Browsable(false)]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                if (this.SalesDNApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AutoSalesDNApproval) && this.SalesDNApprovalsCollection.Any(a => a.MaxAmountLimit != 0))
                    return this.SalesDNApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                
                return null;
            }
        }

        // True when any approver has approved while auto-approval is enabled. The class appearance
        // rule uses it to lock the note.
        [VisibleInListView(false), VisibleInDetailView(false)]
        [NonPersistent]
        public bool HasApproved
        {
            get
            {
                if (this.SalesDNApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AutoSalesDNApproval))
                {
                    foreach (var approver in this.SalesDNApprovalsCollection)
                    {
                        if (approver.IsApproved)
                            return true;
                    }
                }
                return false;
            }
        }

        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public bool HasRejected
        {
            get
            {
                if (this.SalesDNApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AutoSalesDNApproval))
                {
                    foreach (var approver in this.SalesDNApprovalsCollection)
                    {
                        if (approver.IsRejected)
                            return true;
                    }
                }
                return false;
            }
           
        }

        // A persistent alias of HasRejected, so it can be used in criteria; EvaluateAlias supplies
        // its value.
        [PersistentAlias("HasRejected")]
        [Browsable(false)]
        public bool IsRejected => (bool)EvaluateAlias("IsRejected");

        [Association("SalesDNApprovalsReferencesSalesDN", typeof(SalesDNApprovals)), Aggregated(),NonCloneable()]
        [SysaVelModule2Member(ModuleValue2.AutoSalesDNApproval)]
        public XPCollection<SalesDNApprovals> SalesDNApprovalsCollection
        {
            get { return GetCollection<SalesDNApprovals>("SalesDNApprovalsCollection"); }
        }
        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails => this.SalesDNApprovalsCollection;

        // Runs only while the note has no approvers. The query ranks the approvers of each level
        // and table, putting default approvers first and then ordering by user id. It keeps rank 1
        // for the SalesDN table type, whose integer value is embedded in the SQL, and returns rows
        // ordered by level. Each row becomes a SalesDNApprovals entry with that user, level and
        // limit.
        void IBillingApprovalControl.GetDefaultApprover()
        {
            if (this.SalesDNApprovalsCollection.Count == 0)
            {
                string sql = "SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM (" +
                            "SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit " +
                            "FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver WHERE Rank = 1 AND TableId = " + (int)TableType.SalesDN + " Order By Level";

                DevExpress.Xpo.DB.SelectedData customerApprover = this.Session.ExecuteQuery(sql);
                SalesDNApprovals bDetails = null;
                Guid approverId = Guid.Empty;
                foreach (DevExpress.Xpo.DB.SelectStatementResultRow row in customerApprover.ResultSet[0].Rows)
                {
                    // A value that fails to parse leaves approverId as Guid.Empty and the limit as
                    // 0, and the approval is still added.
                    Guid.TryParse(row.Values[1].ToString(), out approverId);
                    decimal maxAmountLimit = new decimal();
                    decimal.TryParse(row.Values[2].ToString(), out maxAmountLimit);
                    bDetails = new SalesDNApprovals(this.Session, approverId);
                    bDetails.Level = Convert.ToInt32(row.Values[0]);
                    bDetails.MaxAmountLimit = maxAmountLimit;
                    this.SalesDNApprovalsCollection.Add(bDetails);
                }
            }
        }

        #region IRecurring Members

        // Recurring generation reads and sets the code, amount and date through these members.
        string IRecurring.DocCode
        {
            get { return DNCode; }
            set { DNCode = value; }
        }

        decimal IRecurring.Amount
        {
            get { return NetTotalAmount; }
        }
        DateTime IRecurring.DocDate
        {
            get { return DNDate; }
            set { DNDate = value; }
        }

        #endregion

        #region ISupportBatchEmail Members

        // The debtor serves as the company when emailing in batches.
        ICompany ISupportBatchEmail.Company => Debtor;
        string ISupportBatchEmail.Code => DNCode;

        #endregion

        // No AR detail lines are supplied; only lines with a stock item count as stock details.
        List<ARDocDetail> IAfterKnockoffControl.ARDocDetails => null;
        List<DetailBaseObject> IAfterKnockoffControl.StockItemDetails => SalesDNDetailsCollection.Where(o => o.Stock != null).ToList<DetailBaseObject>();
        string IUniqueKey.GetCurrentCode()
        {
            return DNCode;
        }

        // Always generates a fresh code from the date and project, replacing any current one, with
        // the same generator OnSaving uses.
        void IUniqueKey.GetNextCode()
        {
            DNCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DNDate, Project);
        }

        // Table and column names used to check that the code is unique.
        string IUniqueKey.TableName => "SalesDN";
        string IUniqueKey.DocCodeColumnName => "DNCode";
        string IUniqueKey.DocCodePropertyName => "DNCode";

        // Whether points apply is decided by PointSetting for the note date, and the cached
        // setting is passed by reference.
        [NonPersistent, Browsable(false)]
        public bool ComputePoints
        {
            get
            {
                return PointSetting.CanComputePoints(this.Session, this.DNDate, ref pointSetting);
            }
        }

        [NonPersistent]
        [VisibleInListView(false), ModelDefault("AllowEdit", "false"), SysaVelModule1Member(ModuleValue.DSMS)]
        public decimal TotalPoints
        {
            // Sums each line's TotalPoint when points apply and lines exist; otherwise 0.
            get
            {
                decimal totalPoint = new decimal();
                if (ComputePoints && this.SalesDNDetailsCollection.Count > 0)
                    totalPoint = this.SalesDNDetailsCollection.Sum(a => a.TotalPoint);

                return totalPoint;
            }
        }

        // Country PH flag, false by default; ImmediatePostData posts changes to the view right
        // away.
        [VisibleInListView(false), VisibleInDetailView(false), ImmediatePostData]
        [Country("PH"), DisplayName("e-Sales")]
        public bool IsESales
        {
            get { return _IsESales; }
            set { SetPropertyValue("IsESales", ref _IsESales, value); }
        }
        private bool _IsESales = false;
    }
}
