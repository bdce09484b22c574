/*
 * Defines the supplier debit note header (APDN) and its detail lines (APDNDetails) as XPO
 * persistent objects. The header keeps the due date in step with posting date and term, copies
 * deferred VAT from the chosen supplier, and fills an empty document code on save. It clears
 * knockoff matches when saving a changed note needs it, and always when deleting. Several
 * non-persistent booleans feed validation rules that block or warn on save and delete once the
 * note is knocked off or declared in K1 goods removed or imported service payments.
 * ReadKnockoffObjectValues captures header and detail values, and OnSaved refreshes the knockoff
 * helper's copy after each save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Utils;
using Xpand.Persistent.Base.General;
using PelriNo.BO.Maint;
using PelriNo.BO.SharedPart;
using PelriNo.BO.GST;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Interfaces;
using PelriNo.Helpers;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Actions;
using PelriNo.Attributes;
using PelriNo.BO.Others;
using Newtonsoft.Json;

namespace PelriNo.BO.AP
{
    /// <summary>
    /// When FromDocType is not empty, the Appearance rule disables every item, so notes posted from
    /// elsewhere are read-only. The same criteria limit the uniqueness and knockoff rules below to
    /// notes whose FromDocType is empty.
    /// </summary>
    [SysaVelStarterPackModule("")]
    [SysaVelFreeModule()]
    [SysaVelModule(ModuleValue.Advance)]
    [NavigationItem("AP")]
    [VisibleInReports()]
    [System.ComponentModel.DisplayName("Supplier Debit Notes")]
    [ImageName("BO_Note")]
    [DefaultProperty("DNCode")]
    [DefaultClassOptions()]
    [PelriNo.Sys.Security.PurchasePermissions()]
    [PelriNo.Sys.Security.ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [FriendlyKeyProperty("DocCode")]
    [JournalType("APDN")]
    [Appearance("PostedFromSales", TargetItems = "*", Enabled = false, Criteria = "Not IsNullOrEmpty(FromDocType)", Context = "Any")]
    [OnlineVideo(typeof(APDN))]
    public class APDN : APDoc, IPayFor, IKnockoffObject, PelriNo.Common.IUserDefineField, IDueDate, IReferenceComplex, IReferenceSimple,
                        ITaxableDoc, IImportedService, PelriNo.Interfaces.IKnockoffObjectValidator, ISuspendedCheck, IDeferredVAT,
                        ISupportGroupFooter, IUniqueKey, IRecurring
    {
        /// <summary>
        /// Header values captured by ReadKnockoffObjectValues.
        /// </summary>
        bool _oldDeferredVAT;
        string _oldReferenceNo;
        TaxCodes _oldTaxCode;
        string _oldDescription;
        Project _oldProject;

        /// <summary>
        /// Holds the original values read from this note and answers whether it is matched or
        /// whether its knockoff must be cleared, using APMatchedData.
        /// </summary>
        PayForObjectValidationHelper<APMatchedData> knockoffHelper = new PayForObjectValidationHelper<APMatchedData>();
        /// <summary>
        /// Cache for AllowChangeDetailItemAfterKnockoff; it stays null until that getter first runs
        /// on a saved object.
        /// </summary>
        bool? allowChangeDetailItemAfterKnockoff = null;

        public APDN(Session session) : base(session, DRCR.CR, "CDN") { }

        /// <summary>
        /// Runs for newly created objects. It sets the default term before UpdateDueDate, so the
        /// first due date is worked out with that term.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Term = Terms.GetDefault(Session);
            Descriptions.SetDefaultDescription(this, "Reason");
            UpdateDueDate(PostingDate);
        }

        /// <summary>
        /// The tax code is captured only when this is a PastAPDN. Detail lines are read only for
        /// saved notes, because a new note has no stored lines to compare against.
        /// </summary>
        public void ReadKnockoffObjectValues()
        {
            knockoffHelper.ReadOriginalValues(this);
            _oldDeferredVAT = IsDeferredVAT;
            _oldReferenceNo = ReferenceNo;
            _oldDescription = Description;
            _oldProject = Project;
            if (this is PastAPDN) _oldTaxCode = (this as PastAPDN).TaxCode;

            if (!Session.IsNewObject(this)) Details.ToList().ForEach(a => a.ReadOriginalValues());
        }

        public void UpdateDueDate(DateTime asOfDate)
        {
            PelriNo.Interfaces.IDueDateLogic.UpdateDueDate(this, asOfDate);
        }

        /// <summary>
        /// Returns a new list built from Details, so adding to or removing from it leaves the
        /// association unchanged.
        /// </summary>
        internal override IList<APDocDetail> DetailItems { get { return Details.ToList<APDocDetail>(); } }
        protected override IList DetailsCollection { get { return Details; } }

        /// <summary>
        /// Maps the base class's generic code and date onto DocCode and DocDate.
        /// </summary>
        protected override string Code
        {
            get { return DocCode; }
            set { DocCode = value; }
        }

        protected override DateTime Date
        {
            get { return DocDate; }
            set { DocDate = value; }
        }

        /// <summary>
        /// Re-reads the knockoff originals after saving, so the next edit is judged against the
        /// state just stored.
        /// </summary>
        protected override void OnSaved()
        {
            knockoffHelper.ReadOriginalValues(this);
            base.OnSaved();
        }

        /// <summary>
        /// A missing supplier aborts the save with a localized message. Knockoff clearing and code
        /// generation run only for a root object that is not being deleted. The code is generated
        /// from DocDate and Project before base.OnSaving runs, so the base logic already sees the
        /// final code.
        /// </summary>
        protected override void OnSaving()
        {
            if (Creditor == null)
                throw new UserFriendlyException(PelriNo.Localization.MessagesLocalizer.Active.GetLocalizedString("SelectSupplier"));

            if (!Session.IsObjectMarkedDeleted(this) && PelriNo.Helpers.ObjectSpaceHelper.IsRoot(this))
            {
                if (knockoffHelper.IsClearKnockoffNeeded(Session, this))
                {
                    knockoffHelper.ClearKnockoff(Session, this);
                }

                if (string.IsNullOrEmpty(DocCode)) DocCode = PelriNo.Helpers.AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project);
            }

            base.OnSaving();
        }

        /// <summary>
        /// Matches are cleared before base deletion, whether or not the note was knocked off.
        /// </summary>
        protected override void OnDeleting()
        {
            knockoffHelper.ClearKnockoff(Session, this);
            base.OnDeleting();
        }

        /// <summary>
        /// The due date is recalculated whenever PostingDate or Term changes. The early return
        /// skips the supplier's deferred VAT default while an existing note loads or saves with the
        /// supplier's currency, so stored values are not overwritten. Picking a new supplier
        /// otherwise copies its IsDeferredVAT; clearing the supplier leaves the flag unchanged.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "PostingDate" || propertyName == "Term")
            {
                UpdateDueDate(PostingDate);
            }

            if (!IsNew && (Currency == Creditor?.Currency) && (IsLoading || IsSaving)) return;
            if (propertyName == "Creditor" && Creditor != null) { IsDeferredVAT = Creditor.IsDeferredVAT; }
        }

        /// <summary>
        /// With no supplier, DNTo becomes an empty string and Term the default term. Otherwise both
        /// come from the supplier's full address and term.
        /// </summary>
        public void LoadCompanyInfo()
        {
            Creditors CompanyInfo = Creditor;
            DNTo = CompanyInfo == null ? string.Empty : CompanyInfo.FullAddress;
            Term = CompanyInfo == null ? Terms.GetDefault(Session) : CompanyInfo.Term;
        }

        String _CreditorInvNo;
        [Size(30)]
        [DevExpress.ExpressApp.DC.XafDisplayName("Supplier INV #")]
        [PelriNo.Attributes.ExcelTemplateMember]
        public String CreditorInvNo
        {
            get { return _CreditorInvNo; }
            set { SetPropertyValue<String>("CreditorInvNo", ref _CreditorInvNo, value); }
        }
        String fDocCode;
        /// <summary>
        /// Stored in column DNCode. Uniqueness is checked by a database index and, for notes
        /// entered directly, by a validation rule with a friendly message.
        /// </summary>
        [Indexed(Name = "UQ__APDN__4BAC479C5F54107A", Unique = true)]
        [RuleUniqueValue(TargetCriteria = "IsNullOrEmpty(FromDocType)", CustomMessageTemplate = "Supplier Debit Note '{DocCode}' already exists.")]
        [Size(30)]
        [Persistent("DNCode")]

        [AutoDocCode(DateField = "PostingDate", CodeField = "DNCode", ProjectField = "Project", TableName = "APDN")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [ImmediatePostData()]
        [NonCloneable]
        [ExcelTemplateMember]
        public String DocCode
        {
            get { return fDocCode; }
            set { SetPropertyValue<String>("DocCode", ref fDocCode, value); }
        }
        DateTime fDocDate;
        [Persistent("DNDate")]
        [RuleRequiredField()]
        [ImmediatePostData()]
        [ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        [NonCloneable]
        public DateTime DocDate
        {
            get { return fDocDate; }
            set { SetPropertyValue<DateTime>("DocDate", ref fDocDate, value); }
        }
        string fDNTo;
        [Size(-1)]
        [DevExpress.Xpo.DisplayName("From")]
        [ExcelTemplateMember]
        public string DNTo
        {
            get { return fDNTo; }
            set { SetPropertyValue<string>("DNTo", ref fDNTo, value); }
        }
        Terms fTerm;
        [Persistent("TermId")]
        [ExcelTemplateMember]
        public Terms Term
        {
            get { return fTerm; }
            set { SetPropertyValue<Terms>("Term", ref fTerm, value); }
        }
        /// <summary>
        /// Hidden and read-only. It is set through UpdateDueDate when the note is created and
        /// whenever PostingDate or Term changes.
        /// </summary>
        DateTime fDueDate;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [ExcelTemplateMember]
        [NonCloneable]
        public DateTime DueDate
        {
            get { return fDueDate; }
            set { SetPropertyValue<DateTime>("DueDate", ref fDueDate, value); }
        }
        DateTime fForecastDueDate;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelModule3Member(ModuleValue3.Forecasting)]
        [NonCloneable]
        [ExcelTemplateMember]
        public DateTime ForecastDueDate
        {
            get { return fForecastDueDate; }
            set { SetPropertyValue<DateTime>("ForecastDueDate", ref fForecastDueDate, value); }
        }
        string _Bill;
        [Size(20)]
        public string Bill
        {
            get { return _Bill; }
            set { SetPropertyValue<string>("Bill", ref _Bill, value); }
        }
        string _Reason;
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Reason
        {
            get { return _Reason; }
            set { SetPropertyValue<string>("Reason", ref _Reason, value); }
        }

        bool _IsImportedServicePosted;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        [XafDisplayName("Imported Service Posted")]
        [NonCloneable]
        public bool IsImportedServicePosted
        {
            get { return _IsImportedServicePosted; }
            set { SetPropertyValue("IsImportedServicePosted", ref _IsImportedServicePosted, value); }
        }

        bool _IsReliefImported;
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

        /// <summary>
        /// Aggregated, so the lines belong to the header and are deleted with it.
        /// </summary>
        [Association(typeof(APDNDetails)), Aggregated()]
        [DevExpress.ExpressApp.DC.XafDisplayName("Details")]
        [ExcelTemplateMember]
        public XPCollection<APDNDetails> Details
        {
            get
            {
                return GetCollection<APDNDetails>("Details");
            }
        }

        IEnumerable<ITaxableAccountDetailItem> IImportedService.DetailItems { get { return DetailItems; } }

        /// <summary>
        /// Built lazily on first access with the criteria PayForId = Id, then cached, so it keeps
        /// the Id the note had at that moment.
        /// </summary>
        XPCollection<APMatchedData> _matchedDataCollection;
        [Aggregated()]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        [VisibleInDetailView(false)]
        public XPCollection<APMatchedData> MatchedDataCollection
        {
            get
            {
                if (_matchedDataCollection == null)
                    _matchedDataCollection = new XPCollection<APMatchedData>(Session, new BinaryOperator("PayForId", Id));
                return _matchedDataCollection;
            }
        }

        /// <summary>
        /// New notes always return true. For a saved note the value is computed once and cached for
        /// the object's lifetime: true if the note is unmatched or the AllowModifyAfterKnockOff
        /// setting is on. Example: matched and setting off gives false, which greys out GLAccount
        /// on the detail lines.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        public bool AllowChangeDetailItemAfterKnockoff
        {
            get
            {
                if (!Session.IsNewObject(this) && !allowChangeDetailItemAfterKnockoff.HasValue)
                {
                    var isMatched = knockoffHelper.IsMatched(Session, this);
                    var allowModifyAfterKnockoff = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                    allowChangeDetailItemAfterKnockoff = !isMatched || allowModifyAfterKnockoff;
                    return allowChangeDetailItemAfterKnockoff ?? true;
                }
                else
                {
                    return allowChangeDetailItemAfterKnockoff ?? true;
                }
            }
        }


        /// <summary>
        /// Appends labels to the base status, separated by ", ". Example: base status empty,
        /// FromDocType set and IsImportedServicePosted true gives the PostedFromPurchase text, then
        /// ", ", then the ImportedServices text.
        /// </summary>
        public override string GetObjectStatus()
        {
            var status = base.GetObjectStatus();

            if (!string.IsNullOrEmpty(FromDocType)) status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.PostedFromPurchase);
            if (IsImportedServicePosted) status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.ImportedServices);
            if (IsReliefImported) status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.ImportedGoods);

            return status;
        }

        //IKnockoffObject
        Guid IKnockoffObject.KnockoffRefId { get { return Id; } }
        /// <summary>
        /// The knockoff sees this note through the supplier's GL account, which is null when no
        /// supplier is set, and through its due amounts in document and local currency.
        /// </summary>
        IAccountDoc IKnockoffObject.Doc { get { return this; } }
        PelriNo.BO.GL.GLAccount IKnockoffObject.KnockoffAccount { get { return (Creditor == null ? null : Creditor.GLAccount); } }
        decimal IKnockoffObject.Amount { get { return DueAmount; } }
        decimal IKnockoffObject.AmountLocal { get { return DueAmountLocal; } }

        /// <summary>
        /// Names the header and detail tables that hold this document's data.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new[] { TableType.APDN, TableType.APDNDetails };
        }

        /// <summary>
        /// Feeds an error rule on Save and Delete. It fails only when a knockoff clear would be
        /// needed and the AllowModifyAfterKnockOff setting is off. If no clear is needed it passes
        /// regardless of the setting.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", TargetCriteria = "IsNullOrEmpty(FromDocType)", CustomMessageTemplate = "Supplier Debit Note {DocCode} is already knocked-off. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool AllowModifyAfterKnockoff
        {
            get
            {
                var clearKnockoff = knockoffHelper.IsClearKnockoffNeeded(Session, this);

                if (clearKnockoff)
                {
                    var valid = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                    return valid;
                }
                else return true;
            }
        }

        /// <summary>
        /// The counterpart to AllowModifyAfterKnockoff. With the setting on, InvertResult raises a
        /// warning when a clear is needed, and OnSaving then clears the matches. With the setting
        /// off it returns false, so no warning is shown and the error rule applies instead.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", TargetCriteria = "IsNullOrEmpty(FromDocType)", InvertResult = true, CustomMessageTemplate = "{DocCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool ClearMatchedNeeded
        {
            get
            {
                var allowClear = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);

                if (allowClear)
                {
                    var clearKnockoff = knockoffHelper.IsClearKnockoffNeeded(Session, this);
                    return clearKnockoff;
                }
                else return false;
            }
        }

        /// <summary>
        /// Warns before deleting a matched note; OnDeleting then clears the matches.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Delete", TargetCriteria = "IsNullOrEmpty(FromDocType)", InvertResult = true, CustomMessageTemplate = "{DocCode} is already knocked-off. Matched data will be cleared.", ResultType = ValidationResultType.Warning)]
        public bool IsDeletingMatched
        {
            get
            {
                var isMatched = knockoffHelper.IsMatched(Session, this);
                return isMatched;
            }
        }

        /// <summary>
        /// The complex reference pairs the supplier invoice number with ReferenceNo. The simple
        /// reference below uses only the supplier invoice number.
        /// </summary>
        string IReferenceComplex.Ref1 { get { return CreditorInvNo; } }

        string IReferenceComplex.Ref2 { get { return ReferenceNo; } }

        /// <summary>
        /// Taxable as soon as at least one detail line has a tax code; a note without lines is not
        /// taxable.
        /// </summary>
        bool ITaxableDoc.IsTaxable()
        {
            return Details.Where(o => o.TaxCode != null).Count() > 0;
        }

        /// <summary>
        /// Setting Creditor to null does not reset IsDeferredVAT, because OnChanged copies that
        /// flag only for a non-null supplier.
        /// </summary>
        public void ClearCompanyInfo()
        {
            Creditor = null;
            DNTo = null;
            Term = null;
        }

        /// <summary>
        /// Defaults from the chosen supplier in OnChanged. Immediate posting lets the UI react to
        /// it at once.
        /// </summary>
        bool _IsDeferredVAT;
        [VisibleInListView(false)]
        [ImmediatePostData]
        [ExcelTemplateMember(Index = 30)]
        [XafDisplayName("Deferred VAT")]
        [SysaVelModule1Member(ModuleValue.DeferredVAT)]
        [Country("PH")]
        public bool IsDeferredVAT
        {
            get { return _IsDeferredVAT; }
            set { SetPropertyValue("IsDeferredVAT", ref _IsDeferredVAT, value); }
        }

        string IReferenceSimple.ReferenceNo { get { return CreditorInvNo; } }

        /// <summary>
        /// Returns an array copy of the lines.
        /// </summary>
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems { get { return Details.ToArray(); } }


        string IUniqueKey.GetCurrentCode() { return DocCode; }

        /// <summary>
        /// Unlike OnSaving, this replaces the code even when one is already set.
        /// </summary>
        void IUniqueKey.GetNextCode() { DocCode = PelriNo.Helpers.AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DocDate, Project); }

        /// <summary>
        /// Table, column and property names used for the code's uniqueness; the column matches the
        /// Persistent name on DocCode.
        /// </summary>
        string IUniqueKey.TableName => "APDN";
        string IUniqueKey.DocCodeColumnName => "DNCode";
        string IUniqueKey.DocCodePropertyName => "DocCode";



        /// <summary>
        /// Recurring documents read and write the same DocCode and DocDate as the header.
        /// </summary>
        string IRecurring.DocCode
        {
            get { return DocCode; }
            set
            {
                DocCode = value;
            }
        }

        /// <summary>
        /// Recurring amount is the note's net total.
        /// </summary>
        decimal IRecurring.Amount { get { return NetTotalAmount; } }

        DateTime IRecurring.DocDate
        {
            get { return DocDate; }
            set { DocDate = value; }
        }


    }

    /// <summary>
    /// Detail rows are edited in the list only. Tax codes grey out when the header is a non-tax
    /// invoice, and GLAccount greys out when the header disallows changes after knockoff.
    /// </summary>
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [System.ComponentModel.DisplayName("Supplier Debit Note Details")]
    [ImageName("BO_Note")]
    [ProcessCurrentObject(true)]
    [PelriNo.Sys.Security.PurchasePermissions()]
    [PelriNo.Sys.Security.ManagerPermissions("Navigate;Read")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", Criteria = "APDN.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    [Appearance("Disable_GLAccount_KnockOff", FontColor = "Gray", Enabled = false, Criteria = "APDN.AllowChangeDetailItemAfterKnockoff = False", TargetItems = "GLAccount")]
    public class APDNDetails : APDocDetail, Sys.Interfaces.IPosition
    {
        APDN fAPDN;
        /// <summary>
        /// Look up K1 goods removed and imported service payment documents that reference this
        /// line.
        /// </summary>
        K1GoodsRemovedValidationHelper k1Helper = new K1GoodsRemovedValidationHelper();
        ImportedServiceValidationHelper imsHelper = new ImportedServiceValidationHelper();
        bool _FromReliefImportation = false;
        public APDNDetails(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Exposes the header to APDocDetail. Assigning a master that is not an APDN leaves APDN
        /// null because of the "as" cast.
        /// </summary>
        protected override APDoc MasterObject
        {
            get { return APDN; }
            set { APDN = value as APDN; }
        }

        /// <summary>
        /// Filled by the IsK1GoodsRemovedDeclared getter and inserted into that rule's message.
        /// </summary>
        string k1Payments;
        /// <summary>
        /// With InvertResult the rule raises an error when the getter returns true, meaning the
        /// helper found K1 documents for this line's Id. The getter sets k1Payments first, so the
        /// message lists them.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", InvertResult = true, CustomMessageTemplate = "This debit note has been declared in K1 Goods Removed{k1Payments}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool IsK1GoodsRemovedDeclared
        {
            get
            {
                bool valid = false;

                k1Payments = k1Helper.GetK1GoodsRemovedDocuments(Session, Id);
                if (!string.IsNullOrEmpty(k1Payments)) valid = true;

                return valid;
            }
        }

        string imsPayments;
        /// <summary>
        /// The save check passes the line's current NetAmount to the helper, while the delete check
        /// below passes only the Id. Each keeps its own field for its message text.
        /// </summary>
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", InvertResult = true, CustomMessageTemplate = "This debit note has been declared in Payment's Imported Service{imsPayments}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool IsIMSPaymentDeclaredOnSave
        {
            get
            {
                bool valid = false;
                imsPayments = imsHelper.GetImportedServiceDocumentsOnSave(Session, Id, this.NetAmount);
                if (!string.IsNullOrEmpty(imsPayments)) valid = true;

                return valid;
            }
        }

        string imsPayments2;
        [NonPersistent()]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Delete", InvertResult = true, CustomMessageTemplate = "This debit note has been declared in Payment's Imported Service{imsPayments2}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool IsIMSPaymentDeclaredOnDelete
        {
            get
            {
                bool valid = false;

                imsPayments2 = imsHelper.GetImportedServiceDocumentsOnDelete(Session, Id);
                if (!string.IsNullOrEmpty(imsPayments2)) valid = true;

                return valid;
            }
        }

        /// <summary>
        /// Stored without a backing field through GetPropertyValue and SetPropertyValue, and hidden
        /// in views.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember]
        public string Reason
        {
            get { return GetPropertyValue<string>("Reason"); }
            set { SetPropertyValue<string>("Reason", value); }
        }

        /// <summary>
        /// Link to the header, stored in column APDNId. Changing it moves the line to another
        /// header's Details.
        /// </summary>
        [Association(typeof(APDN))]
        [VisibleInLookupListView(false)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("APDNId")]
        public APDN APDN
        {
            get { return fAPDN; }
            set { SetPropertyValue<APDN>("APDN", ref fAPDN, value); }
        }

        /// <summary>
        /// Marks lines created from relief importation; hidden from the UI.
        /// </summary>
        [Browsable(false)]
        public bool FromReliefImportation
        {
            get { return _FromReliefImportation; }
            set { SetPropertyValue("FromReliefImportation", ref _FromReliefImportation, value); }
        }

        /// <summary>
        /// Non-persistent originals of the line, filled by ReadOriginalValues.
        /// </summary>
        GL.GLAccount _OldGLAccount;
        [Browsable(false)]
        [NonPersistent()]
        public GL.GLAccount OldGLAccount
        {
            get { return _OldGLAccount; }
            set { _OldGLAccount = value; }
        }

        string _OldDescription;
        [Browsable(false)]
        [NonPersistent()]
        public string OldDescription
        {
            get { return _OldDescription; }
            set { _OldDescription = value; }
        }

        TaxCodes _OldTaxCode;
        [Browsable(false)]
        [NonPersistent()]
        public TaxCodes OldTaxCode
        {
            get { return _OldTaxCode; }
            set { _OldTaxCode = value; }
        }

        /// <summary>
        /// Called by the header's ReadKnockoffObjectValues for each line of a saved note.
        /// </summary>
        public void ReadOriginalValues()
        {
            _OldGLAccount = GLAccount;
            _OldDescription = Description;
            _OldTaxCode = TaxCode;
        }

        /// <summary>
        /// Deferred VAT follows the header's flag, so a line must be attached to an APDN before
        /// this is asked.
        /// </summary>
        protected override bool IsDeferredVATTransaction()
        {
            return APDN.IsDeferredVAT;
        }

    }
}
