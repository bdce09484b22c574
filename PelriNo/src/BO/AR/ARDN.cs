/*
 * Models a customer debit note as a persistent accounts-receivable document. It builds on ARDoc
 * with a debit direction and a "DN" code prefix, and it keeps its lines in a Details collection
 * ordered by Pos. A single PayForObjectValidationHelper per instance snapshots original values and
 * decides whether knockoff (matched) data has to be cleared when the note is edited, saved or
 * deleted. AfterConstruction sets defaults, and OnChanged passes changes on: the debtor sets term,
 * address and deferred VAT, while date or term sets the due date. OnSaving requires a debtor,
 * clears stale knockoffs and assigns a code, and OnSaved takes a new snapshot. The explicit
 * interface members map the note onto shared contracts for knockoff, credit control, references,
 * tax, unique codes and recurring documents.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using PelriNo.Localization;
using PelriNo.ValidationRules;
using PelriNo.BO.SharedPart;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.GST;
using PelriNo.BO.Others;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// Customer Debit Note. 
    /// </summary>

    [Attributes.OnlineVideo(typeof(ARDN)), SysaVelModule(ModuleValue.AR), SysaVelFreeModule, SysaVelStarterPackModule]
    [NavigationItem("AR"), VisibleInReports()]
    [System.ComponentModel.DisplayName("Customer Debit Notes")]
    [ImageName("BO_Note"), DefaultProperty("DocCode"), FriendlyKeyProperty(nameof(DocCode)), Appearance("PostedFromSales", TargetItems = "*", Criteria = "Not IsNullOrEmpty(FromDocType)", Context = "Any", Enabled = false)]
    [DefaultClassOptions, SalesPermissions, ManagerPermissions("Navigate;Read")]
    [JournalType("ARDN")]
    [ModelDefault("IsCloneable", "True")]
    public class ARDN : ARDoc, IPayFor, IKnockoffObject, IDueDate, IReferenceComplex, IReferenceSimple, IDebtorCreditControl, ICreditControl, IBadDebtRecovery, ITaxableDoc, IKnockoffObjectValidator,
      IDeferredVAT, ISupportGroupFooter, IAfterKnockoffControl, IServiceTaxAccountDoc, IUniqueKey, IRecurring
    {
        /// <summary>
        /// Created in the constructor and emptied each time the object is loaded from the database.
        /// </summary>
        private PelriNo.Common.LoadedValueStore _loadedValues;
        /// <summary>
        /// Per-instance knockoff helper holding the snapshot of original values; OnSaving,
        /// OnDeleting, OnSaved and the rule properties all compare against or reset this same
        /// snapshot.
        /// </summary>
        private PayForObjectValidationHelper<ARMatchedData> knockoffHelper = new PayForObjectValidationHelper<ARMatchedData>();
        /// <summary>
        /// These snapshot fields are filled by ReadKnockoffObjectValues alongside the helper's own
        /// snapshot.
        /// </summary>
        bool _oldDeferredVAT;
        string _oldReferenceNo;
        /// <summary>
        /// Holds the DocDate that an existing note had before its first date change in this
        /// session; DateTime.MinValue means no change has been recorded yet.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// DRCR.DR and "DN" go to ARDoc; sorting Details by Pos ascending makes every consumer of
        /// the collection see lines in position order.
        /// </summary>
        public ARDN(Session session) : base(session, DRCR.DR, "DN")
        {
            _loadedValues = new PelriNo.Common.LoadedValueStore();
            Details.Sorting.Add(new SortProperty("Pos", DevExpress.Xpo.DB.SortingDirection.Ascending));
        }

        /// <summary>
        /// Filled by ReadKnockoffObjectValues; _oldTaxCode is only captured when the instance is a
        /// PastARDN.
        /// </summary>
        TaxCodes _oldTaxCode;
        string _oldDescription;
        Project _oldProject;

        private string _Reason;
        private Invoices _Invoice;
        private bool _IsBadDebtRecovery;
        private string _ExportCountry;

        #region Properties



        /// <summary>
        /// The Debit Note Code
        /// </summary>     
        [Attributes.ExcelTemplateMember, ImmediatePostData, NonCloneable]
        [AutoDocCode(TableName = nameof(ARDN), DateField = nameof(DocDate), ProjectField = nameof(Project))]
        [XafDisplayName("Debit Note No"), Persistent("DNCode"), RuleUniqueValue(TargetCriteria = "IsNullOrEmpty(FromDocType)", CustomMessageTemplate = "Customer Debit Note '{DocCode}' already exists."), Size(30)]
        [EditorAlias("SysaVelAutoCodeEditor"), Indexed(Unique = true, Name = "UQ__ARDN__4BAC479C650CE9D0")]
        public string DocCode
        {
            // Stored in the DNCode column. The uniqueness rule only checks notes with an empty
            // FromDocType, but the unique index applies to every row; an empty code is generated
            // in OnSaving.
            get { return fDocCode; }
            set { SetPropertyValue("DocCode", ref fDocCode, value); }
        }
        string fDocCode;

        /// <summary>
        /// The Debit Note Date.
        /// </summary>
        [Attributes.ExcelTemplateMember, ImmediatePostData, NonCloneable]
        [RuleCutoffDate, RulePostingPeriod]
        [EditorAlias("DocDatePropertyEditor")]
        [Persistent("DNDate"), XafDisplayName("Date")]
        public DateTime DocDate
        {
            // Setting this recalculates DueDate through OnChanged and, on an existing note, may
            // record DefaultTransactionDate.
            get { return fDocDate; }
            set { SetPropertyValue("DocDate", ref fDocDate, value); }
        }

        DateTime fDocDate;

        // Debit Note to address
        /// <summary>
        /// The DebitNote to Full Address.
        /// </summary>
        [Size(-1), DevExpress.Xpo.DisplayName("To"), VisibleInListView(false), Attributes.ExcelTemplateMember]
        public string DNTo
        {
            // Overwritten with the debtor's FullAddress whenever Debtor changes, and set to an
            // empty string when the debtor is cleared.
            get { return fDNTo; }
            set { SetPropertyValue("DNTo", ref fDNTo, value); }
        }

        string fDNTo;

        #region SG
        /// <summary>
        /// The Debit Note Export Country.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string ExportCountry
        {
            // Stored as given; nothing else in the class reads it.
            get { return _ExportCountry; }
            set { SetPropertyValue("ExportCountry", ref _ExportCountry, value); }
        }
        #endregion
        // The DebitNote credit term.
        /// <summary>
        /// The DebitNote credit term.
        /// </summary>
        [Attributes.ExcelTemplateMember, VisibleInListView(false)]
        [Persistent("TermId")]
        public Terms Term
        {
            // Defaulted in AfterConstruction and replaced by the debtor's term on a debtor change;
            // any change recalculates DueDate.
            get { return fTerm; }
            set { SetPropertyValue("Term", ref fTerm, value); }
        }

        Terms fTerm;

        // The DebitNote due date.
        /// <summary>
        /// The DebitNote due date.
        /// </summary>

        [ModelDefault("AllowEdit", "false"), Attributes.ExcelTemplateMember, NonCloneable, VisibleInListView(false)]
        public DateTime DueDate
        {
            // Not editable in the UI; set through UpdateDueDate from DocDate and Term.
            get { return fDueDate; }
            set { SetPropertyValue(nameof(DueDate), ref fDueDate, value); }
        }

        DateTime fDueDate;

        /// <summary>
        /// Payment Due date calculated by Forecast
        /// </summary>
        [ModelDefault("AllowEdit", "false"), NonCloneable]
        [Attributes.ExcelTemplateMember, VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule3Member(ModuleValue3.FP), VisibleInLookupListView(false)]
        public DateTime ForecastDueDate
        {
            // Read-only, and only shown with the FP module; nothing in this class sets it.
            get { return fForecastDueDate; }
            set { SetPropertyValue(nameof(ForecastDueDate), ref fForecastDueDate, value); }
        }

        DateTime fForecastDueDate;

        /// <summary>
        /// Description 2.
        /// </summary>
        [Attributes.ExcelTemplateMember, VisibleInDetailView(false), VisibleInListView(false)]
        public string Description2
        {
            get { return fDescription2; }
            set { SetPropertyValue("Description2", ref fDescription2, value); }
        }

        string fDescription2;

        #region Bad Debt Recovery
        /// <summary>
        /// Indicates this Debit Note is created for bad debt recovery.
        /// </summary>
        [ModelDefault("AllowEdit", "False"), NonCloneable, VisibleInListView(false), XafDisplayName("Bad Debt Recovery")]
        public bool IsBadDebtRecovery
        {
            // Not editable in the UI; when true, GetObjectStatusValues adds the BadDebtWriteOff
            // status.
            get { return _IsBadDebtRecovery; }
            set { SetPropertyValue(nameof(IsBadDebtRecovery), ref _IsBadDebtRecovery, value); }
        }
        #endregion

        /// <summary>
        /// The reference Invoice for this Debit Note
        /// </summary>
        [VisibleInListView(false), XafDisplayName("Ref Invoice")]
        [Persistent("InvoiceId")]
        public Invoices Invoice
        {
            // Changing this keeps RefInvoice in step in OnChanged and feeds
            // IReferenceComplex.Ref2.
            get { return _Invoice; }
            set { SetPropertyValue(nameof(Invoice), ref _Invoice, value); }
        }

        /// <summary>
        /// Field to hold reference Invoice No 
        /// </summary>
        [Size(30), Persistent("RefInvoice"), ModelDefault("AllowEdit", "false"), VisibleInDetailView(false), VisibleInListView(false), NonCloneable]
        [XafDisplayName("Ref Invoice Code")]
        public string RefInvoice
        {
            // Copy of Invoice.DocCode written by OnChanged; it becomes null when Invoice is
            // cleared.
            get { return _RefInvoice; }
            set { SetPropertyValue(nameof(RefInvoice), ref _RefInvoice, value); }
        }

        string _RefInvoice;

        /// <summary>
        /// Gets its default text from Descriptions.SetDefaultDescription in AfterConstruction.
        /// </summary>
        [Attributes.ExcelTemplateMember]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor"), VisibleInListView(false)]
        public string Reason
        {
            get { return _Reason; }
            set { SetPropertyValue("Reason", ref _Reason, value); }
        }

        /// <summary>
        /// True when at least one detail has a tax code whose description is SVTD and a rate above
        /// zero. Zero-rate lines and an empty Details collection give false.
        /// </summary>
        public virtual bool HasServiceTax()
        {
            bool result = Details.Where(o => o.TaxCode != null && o.TaxCode.TaxDescription == TaxDescription.SVTD && o.TaxRate > 0).FirstOrDefault() != null;

            return result;

        }



        decimal _TotalServiceAmount;
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false), VisibleInDetailView(false)]
        [CalculatedValue(typeof(Calculators.MasterCalculators.TotalServiceAmountCalculator))]
        [Country("MY")]
        public decimal TotalServiceAmount
        {
            // Read-only and filled by the attached calculator; only applies for country MY.
            get { return _TotalServiceAmount; }
            set { SetPropertyValue("TotalServiceAmount", ref _TotalServiceAmount, value); }
        }

        decimal _TotalServiceAmountLocal;
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false), VisibleInDetailView(false)]
        [CalculatedValue(typeof(Calculators.MasterCalculators.TotalServiceAmountLocalCalculator))]
        [Country("MY")]
        public decimal TotalServiceAmountLocal
        {
            // Local-currency counterpart of TotalServiceAmount, also filled by its calculator.
            get { return _TotalServiceAmountLocal; }
            set { SetPropertyValue("TotalServiceAmountLocal", ref _TotalServiceAmountLocal, value); }
        }

        /// <summary>
        /// The DebitNote Matched data for Knockoffs.
        /// </summary>
        /// 
        XPCollection<ARMatchedData> _MatchedDataCollection;
        /// <summary>
        /// Built on first access as a query for rows whose PayForId equals this note's Id, then
        /// reused from the cached field on later reads.
        /// </summary>
        [Aggregated]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false), VisibleInDetailView(false)]
        [SerializationStrategy(SerializeStrategy.UsePropertiesFor1Level)]
        public XPCollection<ARMatchedData> MatchedDataCollection
        {
            get
            {
                if (_MatchedDataCollection == null)
                    _MatchedDataCollection = new XPCollection<ARMatchedData>(base.Session, new BinaryOperator("PayForId", Id));
                return _MatchedDataCollection;
            }
        }

        /// <summary>
        /// The details collection.
        /// </summary>
        [Attributes.ExcelTemplateMember, Association(typeof(ARDNDetails)), Aggregated, XafDisplayName("Details")]
        public XPCollection<ARDNDetails> Details
        {
            // Owned lines of the note; the Aggregated attribute ties their lifetime to it.
            get { return GetCollection<ARDNDetails>(nameof(Details)); }
        }

        [NonPersistent, Browsable(false)]
        public bool AllowChangeDetailItemAfterKnockoff
        {
            get
            {
                // For a saved note, this is worked out once and cached. It is true when the note
                // is unmatched or the AllowModifyAfterKnockOff setting is on; for example, a
                // matched note with the setting off gives false.
                if (!Session.IsNewObject(this) && !allowChangeDetailItemAfterKnockoff.HasValue)
                {
                    var IsMatched = knockoffHelper.IsMatched(Session, this);
                    var AllowModifyAfterKnockOff = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                    allowChangeDetailItemAfterKnockoff = !IsMatched || AllowModifyAfterKnockOff;
                }
                // New notes never fill the cache, so they always report true.
                return allowChangeDetailItemAfterKnockoff == null ? true : (bool)allowChangeDetailItemAfterKnockoff;
            }

        }


        /// <summary>
        /// Null means the value has not been worked out yet.
        /// </summary>
        private bool? allowChangeDetailItemAfterKnockoff = null;

        #endregion

        #region Protected properties

        protected override string Code
        {
            // Exposes DocCode as the generic document code ARDoc works with.
            get { return DocCode; }
        }

        protected override DateTime Date
        {
            get { return DocDate; }
            set { DocDate = value; }
        }

        protected override IList<ARDocDetail> DetailItems
        {
            // Each call makes a new list of the details typed as ARDocDetail.
            get { return Details.ToList<ARDocDetail>(); }
        }

        protected override System.Collections.IList DetailsCollection
        {
            get { return Details; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Term is set before the due date is worked out. The explicit UpdateDueDate still runs
        /// when assigning Term raised no change, for example when the default equals the current
        /// value.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();

            Term = Terms.GetDefault(Session);

            Descriptions.SetDefaultDescription(this, nameof(Reason));

            UpdateDueDate(DocDate);
        }

        /// <summary>
        /// The calculation itself lives in IDueDateLogic, which reads Term from this object.
        /// </summary>
        public void UpdateDueDate(DateTime asOfDate)
        {
            IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        /// <summary>
        /// Takes the pre-edit snapshot used by later knockoff comparisons. Detail lines are only
        /// snapshotted for saved notes, because new ones have no stored originals.
        /// </summary>
        public void ReadKnockoffObjectValues()
        {
            knockoffHelper.ReadOriginalValues(this);

            _oldDeferredVAT = IsDeferredVAT;
            _oldReferenceNo = ReferenceNo;
            _oldDescription = Description;
            _oldProject = Project;
            if (this is PastARDN) _oldTaxCode = (this as PastARDN).TaxCode;
            if (!Session.IsNewObject(this))
                Details.ToList<ARDNDetails>().ForEach(a => a.ReadOriginalValues());
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Resets values kept from any earlier load.
            _loadedValues.Clear();
        }

        protected override void OnSaved()
        {
            // Re-snapshotting after a save makes the next comparison relative to the saved state.
            // The previous net total is recorded after base.OnSaved for credit control.
            knockoffHelper.ReadOriginalValues(this);
            base.OnSaved();
            fPreviousNetTotalAmount = NetTotalAmount;
        }

        protected override void OnSaving()
        {
            // Saving without a debtor always fails with a localized message.
            if (Debtor == null)
                throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectCustomer"));

            // Knockoff clearing and code generation only run for a root object that is not being
            // deleted.
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                // Matched data is cleared when the helper reports it must be, or when relevant
                // properties changed after knockoff.
                if (knockoffHelper.IsClearKnockoffNeeded(Session, this) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, this, null))
                    knockoffHelper.ClearKnockoff(Session, this);

                // The code is assigned here, before base.OnSaving, so an empty code is filled from
                // DocDate and Project at save time.
                if (string.IsNullOrEmpty(DocCode))
                    DocCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, this.DocDate, this.Project);
            }
            base.OnSaving();
        }

        protected override void OnDeleting()
        {
            // Deleting always clears the note's knockoff data before the base delete logic runs.
            knockoffHelper.ClearKnockoff(Session, this);
            base.OnDeleting();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // A change of debtor replaces the term (the default term when there is no debtor) and
            // the address.
            if (propertyName == nameof(Debtor))
            {
                var debtor = Debtor;
                Term = debtor == null ? Terms.GetDefault(Session) : debtor.Term;
                DNTo = debtor == null ? string.Empty : debtor.FullAddress;
            }
            else if (propertyName == nameof(DocDate) || propertyName == nameof(Term))
            {
                UpdateDueDate(DocDate);

                // Only the first DocDate change on an existing note is kept, because the value
                // stops being MinValue after it is set.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(DocDate))
                    DefaultTransactionDate = (DateTime)oldValue;
            }

            // This holds for new notes, when the currency differs from the debtor's, or outside
            // loading and saving; in those cases a debtor change copies the debtor's
            // IsDeferredVAT.
            if ((IsNew || Currency != Debtor?.Currency) || (!IsLoading && !IsSaving))
            {
                if (propertyName == nameof(Debtor) && Debtor != null)
                    IsDeferredVAT = Debtor.IsDeferredVAT;
            }

            // Toggling this flag reads the original values again, so the knockoff comparisons made
            // at save start from the state at the toggle.
            if (propertyName == nameof(IsSSTBadDebt))
            {
                knockoffHelper.ReadOriginalValues(this);
            }
            
            if (propertyName == nameof(Invoice))
            {
                if (Invoice != null)
                    RefInvoice = Invoice.DocCode;
                else
                    RefInvoice = null;
            }
           
        }

        /// <summary>
        /// The inverted rule fails Save and Delete whenever this is true, blocking edits to a note
        /// marked as SST bad debt; it also adds the SSTBadDebt status.
        /// </summary>
        bool fIsSSTBadDebt = false;
        [ImmediatePostData, Country("MY"), SysaVelModule1Member(ModuleValue.SST)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", CustomMessageTemplate = "This invoice has been set as bad debt relief. Modification is not allowed.", InvertResult = true, ResultType = ValidationResultType.Error)]
        [Browsable(false)]
        public bool IsSSTBadDebt
        {
            get
            {
                return fIsSSTBadDebt;
            }
            set
            {
                SetPropertyValue(nameof(IsSSTBadDebt), ref fIsSSTBadDebt, value);
            }
        }

        #endregion

        #region IKnockoffObject Implementation

        Guid IKnockoffObject.KnockoffRefId
        {
            // The note's own Id is the key that matched data points to through PayForId.
            get { return Id; }
        }

        IAccountDoc IKnockoffObject.Doc
        {
            get { return this; }
        }

        GLAccount IKnockoffObject.KnockoffAccount
        {
            // Null when no debtor is set.
            get { return Debtor == null ? null : Debtor.GLAccount; }
        }

        decimal IKnockoffObject.Amount
        {
            // Knockoff works on the due amount net of withholding tax; for example, DueAmount 1000
            // with WTaxTotalAmount 50 gives 950.
            get { return DueAmount - WTaxTotalAmount; }
        }

        decimal IKnockoffObject.AmountLocal
        {
            get { return DueAmountLocal - WTaxTotalAmountLocal; }
        }

        public PelriNo.Common.TableType[] TableTypes()
        {
            // Lists the header and detail tables for this document type.
            return new PelriNo.Common.TableType[] { PelriNo.Common.TableType.ARDN, PelriNo.Common.TableType.ARDNDetails };
        }
        #endregion

        /// <summary>
        /// More than one status can apply; for example, a cancelled bad-debt recovery note gives
        /// both Cancelled and BadDebtWriteOff.
        /// </summary>
        protected override List<string> GetObjectStatusValues()
        {
            List<string> values = new List<string>();
            if (!string.IsNullOrEmpty(FromDocType))
                values.Add(CaptionHelper.GetDisplayText(ObjectStatus.PostedFromSales));
            if (IsCancelled)
                values.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            if (IsBadDebtRecovery)
                values.Add(CaptionHelper.GetDisplayText(ObjectStatus.BadDebtWriteOff));
            if (IsSSTBadDebt)
                values.Add(CaptionHelper.GetDisplayText(ObjectStatus.SSTBadDebt));
            return values;
        }

        /// <summary>
        /// The rule errors when this is false, and only for notes with an empty FromDocType. The
        /// value is true when nothing relevant changed since knockoff; otherwise it is the
        /// AllowModifyAfterKnockOff setting.
        /// </summary>
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save;Delete", TargetCriteria = "IsNullOrEmpty(FromDocType)", CustomMessageTemplate = "Customer Debit Note '{DocCode}' is already knocked-off. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool AllowModifyAfterKnockoff
        {
            get
            {
                var knockoffObjChanged = knockoffHelper.IsClearKnockoffNeeded(Session, this) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, this, null);

                if (knockoffObjChanged)
                {
                    var AllowModifyAfterKnockOff = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                    return AllowModifyAfterKnockOff;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Set from NetTotalAmount in OnSaved, and writable through IDebtorCreditControl.
        /// </summary>
        private decimal fPreviousNetTotalAmount;
        decimal IDebtorCreditControl.PreviousNetTotalAmount { get { return fPreviousNetTotalAmount; } set { fPreviousNetTotalAmount = value; } }



        /// <summary>
        /// The warning fires when this is true. It is true only if AllowModifyAfterKnockOff is on
        /// and the knockoff data is affected; with the setting off, AllowModifyAfterKnockoff raises
        /// an error instead.
        /// </summary>
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save;Delete", TargetCriteria = "IsNullOrEmpty(FromDocType)", CustomMessageTemplate = "{DocCode} is already knocked-off. Matched data will be cleared.", InvertResult = true, ResultType = ValidationResultType.Warning)]
        public bool ClearMatchedNeeded
        {
            get
            {
                var AllowModifyAfterKnockOff = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                if (AllowModifyAfterKnockOff)
                {
                    var knockoffObjChanged = knockoffHelper.IsClearKnockoffNeeded(Session, this) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, this, null);

                    return knockoffObjChanged;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// On delete, a warning is shown whenever the note has matched data, which OnDeleting then
        /// clears.
        /// </summary>
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Delete", TargetCriteria = "IsNullOrEmpty(FromDocType)", CustomMessageTemplate = "{DocCode} is already knocked-off. Matched data will be cleared.", InvertResult = true, ResultType = ValidationResultType.Warning)]
        public bool IsDeletingMatched
        {
            get
            {
                bool result = knockoffHelper.IsMatched(Session, this);
                return result;
            }

        }

        #region IReferenceComplex
        string IReferenceComplex.Ref1
        {
            // Ref1 is the note's ReferenceNo.
            get { return ReferenceNo; }
        }

        string IReferenceComplex.Ref2
        {
            // Ref2 is the referenced invoice's code, or null without an invoice.
            get { return Invoice == null ? null : Invoice.DocCode; }
        }
        #endregion

        #region ICreditControl Members

        /// <summary>
        /// Foreign-currency notes use document-currency amounts, and others use local amounts. For
        /// a saved note, amounts already matched are subtracted; for example, local net 500 with
        /// 200 matched gives 300.
        /// </summary>
        decimal ICreditControl.CreditRequired
        {
            get
            {
                decimal result;
                if (Currency.IsForeign)
                    result = NetTotalAmount;
                else
                    result = NetTotalAmountLocal;

                if (!Session.IsNewObject(this))
                {
                    decimal amount;
                    if (Currency.IsForeign)
                        amount = MatchedDataCollection.Sum(o => o.PayForDocNetTotalAmount);
                    else
                        amount = MatchedDataCollection.Sum(o => o.PayForAmountLocal); ;
                    result = result - amount;
                }
                return result;
            }
        }

        #endregion

        #region ITaxableDoc Members

        bool ITaxableDoc.IsTaxable()
        {
            // True when any detail line has a tax code; an empty Details collection gives false.
            return Details.Where(o => o.TaxCode != null).Count() > 0 ? true : false;
        }

        #endregion


        /// <summary>
        /// Set from the debtor's IsDeferredVAT when Debtor changes under the condition in
        /// OnChanged; only applies for country PH.
        /// </summary>
        bool _IsDeferredVAT;
        [VisibleInListView(false), ImmediatePostData, Attributes.ExcelTemplateMember(Index = 30), XafDisplayName("Deferred VAT")]
        [SysaVelModule1Member(ModuleValue.DV)]
        [Country("PH")]
        public bool IsDeferredVAT
        {
            get { return _IsDeferredVAT; }
            set
            {
                SetPropertyValue("IsDeferredVAT", ref _IsDeferredVAT, value);
            }
        }


        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems
        {
            // Returns an array copy of the detail lines.
            get { return Details.ToArray(); }
        }

        /// <summary>
        /// Only detail lines with a GL account count as AR lines for after-knockoff checks; the
        /// note reports no stock item details.
        /// </summary>
        List<ARDocDetail> IAfterKnockoffControl.ARDocDetails => Details.Where(o => o.GLAccount != null).ToList<ARDocDetail>();

        List<DetailBaseObject> IAfterKnockoffControl.StockItemDetails => null;

        string IUniqueKey.GetCurrentCode()
        {
            return DocCode;
        }
        /// <summary>
        /// Always overwrites DocCode with a newly generated code, even when one is already set.
        /// </summary>
        void IUniqueKey.GetNextCode()
        {
            DocCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, this.DocDate, this.Project);
        }

        string IUniqueKey.TableName => nameof(ARDN);

        /// <summary>
        /// Matches the Persistent column name given to DocCode.
        /// </summary>
        string IUniqueKey.DocCodeColumnName => "DNCode";

        string IUniqueKey.DocCodePropertyName => nameof(DocCode);

        string IRecurring.DocCode
        {
            get => DocCode;
            set => DocCode = value;
        }

        /// <summary>
        /// Recurring processing uses the net total as the amount and reads and writes the code and
        /// date through the properties above.
        /// </summary>
        decimal IRecurring.Amount => NetTotalAmount;

        DateTime IRecurring.DocDate
        {
            get => DocDate;
            set => DocDate = value;
        }

        bool _IsESales;
        [ImmediatePostData, VisibleInListView(false), VisibleInDetailView(false), DevExpress.Xpo.DisplayName("e-Sales")]
        [Country("PH")]
        public bool IsESales
        {
            get
            {
                return _IsESales;
            }
            set
            {
                SetPropertyValue(nameof(IsESales), ref _IsESales, value);
            }
        }
    }
}
