/*
 * A stock adjustment document header whose detail lines are posted to stock when the root object
 * is saved, and whose posted movements, serial number rows and document info rows are removed when
 * it is deleted. On save, an empty code is filled from the auto code generator using the date and
 * project, and the document is then handed to the stock posting helper. The IUniqueKey members let
 * a caller request another code from that same generator. Most interface members forward the
 * header's id, code, date, project, cost centre and location, or expose the detail collection
 * under the item type each interface expects. Audit values are read from a lazily created document
 * info collection, which is reloaded after a save once it exists.
 */
namespace PelriNo.BO.Stock {
    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp.ConditionalAppearance;
    using DevExpress.ExpressApp.Utils;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using Helpers;
    using PelriNo.BO.Maint;
    using PelriNo.BO.Others;
    using PelriNo.BO.SerialNumber;
    using PelriNo.Common;
    using PelriNo.Interfaces;
    using PelriNo.Sys;
    using PelriNo.ValidationRules;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.ExpressApp.Model;
    using PelriNo.Sys.Interfaces;
    using DevExpress.Persistent.Base;
    using PelriNo.Attributes;

    /// <summary>
    /// The conditional appearance rule below shows every view item in red text while IsCancelled is
    /// true. The many interfaces let the posting, stock control, serial number and code uniqueness
    /// services that take them work with this document.
    /// </summary>
    [SysaVelStarterPackPlusModule("")]
    [SysaVelModule(ModuleValue.StarterPack)]
    [NavigationItem("Stocks"), VisibleInReports, System.ComponentModel.DisplayName("Stock Adjustments"), ImageName("Stocks"), System.ComponentModel.DefaultProperty("StockAdjustmentCode"), FriendlyKeyProperty("StockAdjustmentCode"), DefaultClassOptions()]
    [ModelDefault("IsCloneable", "True"), UserDefaultValue("StockLocation", "Location"), UserDefaultValue("CostCentre", "CostCentre"), UserDefaultValue("Project", "Project")]
    [Appearance("HighlightCancelledSADJObject", AppearanceItemType = "ViewItem", Criteria = "IsCancelled = True", FontColor = "Red", TargetItems = "*")]
    [OnlineVideo(typeof(StockAdjustments))]
    [CopyAlias("StkDocHeader")]
    public class StockAdjustments : XPBaseObject, IReferenceComplex, IReferenceSimple, IObjectStatus, IUserDefineField, IStockDocBase, ISupportStockPosting, IMultiLocation, ISupportProject, ISupportCostCentre, ICancellable, IMasterObject, IMasterProject, IMasterCostCentre, ISerialNumberDoc, INegativeStockControl, IMasterLocation, IStockReorderLevelControl, INegativeBatchNoControl, INotifyMessage, IDefaultStockListView, IStockBundleMasterObject, IUniqueKey, ISupportProjectHeader, ISupportNotDiscSubItems, IIsStockType, ISupportStockLastPrices, IStockPostingDoc, ISupportUserDefaultSettingStock, ISupportUserDefaultSetting {
        /// <summary>
        /// MinValue means no date change has been recorded yet. The value is non-persistent, so it
        /// is not stored and starts at MinValue again whenever the document is loaded into a new
        /// instance.
        /// </summary>
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        public StockAdjustments(Session session)
            : base(session) {

        }
        public override void AfterConstruction() {
            base.AfterConstruction();
            // Assigning the id here gives a new document a usable id before its first commit. The
            // DocumentInfo filter captures the id on its first access, and posting and cleanup
            // look rows up by this id.
            Id = Guid.NewGuid();
            // This date is set during construction while the object is still new, so OnChanged
            // does not treat it as an edit and DefaultTransactionDate stays at MinValue.
            StockAdjustmentDate = AppData.WorkingDate;
        }
        protected override void OnSaving() {
            // Code generation and stock posting run only for the root object and never for an
            // object being deleted, so a nested save or a delete does not post or claim a new
            // code.
            if (ObjectSpaceHelper.IsRoot(this)) {
                if (!Session.IsObjectMarkedDeleted(this)) {
                    // A code typed by the user is kept; a new one is generated only when the code
                    // is null or empty, from the date and project as they stand at save time.
                    if (string.IsNullOrEmpty(StockAdjustmentCode)) StockAdjustmentCode = AutoCodeGenerator.GenerateNextDocCode(Session, this.ClassInfo, this.StockAdjustmentDate, this.Project);
                    // Posting happens after the code is set, so the posted movements carry the
                    // final document code.
                    StockPostingHelper.PostDoc(Session, this);
                }
            }
            // The base save runs only after the code has been assigned and the document posted.
            base.OnSaving();
        }
        protected override void OnSaved() {
            // The document info collection is cached after its first read, so it is reloaded here
            // to pick up audit values written during the save.
            _DocumentInfo?.Reload();
            base.OnSaved();
        }
        protected override void OnDeleting() {
            //delete all the dependencies first.
            StockPostingHelper.CleanUpByDocId(Session, this.Id);
            // An empty id matches no serial number or audit row, so these lookups are skipped.
            if (Id != Guid.Empty) {
                // Serial numbers are held in two tables, one for stock in and one for stock out,
                // each keyed by DocId, so both are loaded and deleted.
                XPCollection<StockInSerialNo> serialNos = new XPCollection<StockInSerialNo>(Session, new BinaryOperator(nameof(StockInSerialNo.DocId), Id));
                Session.Delete(serialNos);
                XPCollection<StockOutSerialNo> serialNos1 = new XPCollection<StockOutSerialNo>(Session, new BinaryOperator(nameof(StockOutSerialNo.DocId), Id));
                Session.Delete(serialNos1);
                // Reading DocumentInfo here creates the collection if it has not been read yet,
                // filtered by this same id.
                Session.Delete(this.DocumentInfo);
            }
            // The base delete runs only after all dependent rows have been queued for deletion.
            base.OnDeleting();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            // For example, a saved document loaded with date A and edited to B and then to C keeps
            // A in DefaultTransactionDate, because the second edit finds it already set.
            base.OnChanged(propertyName, oldValue, newValue);
            // Only the first change of date on a saved document is recorded, so
            // DefaultTransactionDate keeps the date as it was loaded even after several edits; new
            // documents never set it.
            if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(this.StockAdjustmentDate)) DefaultTransactionDate = (DateTime)oldValue;
        }
        /// <summary>
        /// These are backing fields for the persisted properties below. Each is written through
        /// SetPropertyValue, so XPO tracks the change and OnChanged runs.
        /// </summary>
        private Guid fId;
        private string fStockAdjustmentCode;
        private DateTime fStockAdjustmentDate;
        private string fDescription;
        private string fReferenceNo;
        private string fTitle;
        private string fRef1;
        private string fRef2;
        private string fRemark1;
        private string fRemark2;
        private Project fProject;
        private decimal fTotalAmount;
        private bool fIsCancelled;
        private StockLocations fStockLocation;
        private CostCentre fCostCentre;
        private string fNotes;
        /// <summary>
        /// These two collections start as null and are filled on first access by the Files and
        /// DocumentInfo properties.
        /// </summary>
        private DevExpress.Xpo.XPCollection<PelriNo.BO.Maint.AttachmentLink> _Files;
        private DevExpress.Xpo.XPCollection<DocumentInfo> _DocumentInfo;
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool IsNew {
            // True until the object is first committed; OnChanged relies on this to tell loaded
            // documents from new ones.
            get { return Session.IsNewObject(this); }
        }
        /// <summary>
        /// This is the primary key, hidden from list and detail views. Posted movements, serial
        /// number rows and document info rows are linked to the document by this value.
        /// </summary>
        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id {
            get { return fId; }
            set { SetPropertyValue(nameof(this.Id), ref fId, value); }
        }
        /// <summary>
        /// The collection is aggregated, so detail lines belong to the header and are saved and
        /// deleted with it. The required-field rule on the collection asks for at least one detail
        /// line.
        /// </summary>
        [Association(@"StockAdjustmentDetailsReferencesStockAdjustments", typeof(StockAdjustmentDetails)), Aggregated()]
        [ExcelTemplateMember, RuleRequiredField()]
        public XPCollection<StockAdjustmentDetails> StockAdjustmentDetailsCollection { get { return GetCollection<StockAdjustmentDetails>(nameof(this.StockAdjustmentDetailsCollection)); } }
        /// <summary>
        /// The code is excluded from cloning, so a copy starts with an empty code and receives a
        /// new generated one on save. The unique rule and the unique index together reject
        /// duplicates in the UI and in the database.
        /// </summary>
        [NonCloneable]
        [RuleUniqueValue(CustomMessageTemplate = "Stock Adjustment '{StockAdjustmentCode}' already exists.")]
        [DevExpress.Xpo.DisplayName("Adj #"), Size(30)]
        [AutoDocCode(DateField = nameof(StockAdjustmentDate), ProjectField = nameof(Project), TableName = "StockAdjustments"), ExcelTemplateMember]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [ImmediatePostData]
        [Indexed(Name = "UQ_StockAdjustments_StockAdjustmentCode", Unique = true)]
        public string StockAdjustmentCode {
            get { return fStockAdjustmentCode; }
            set { SetPropertyValue(nameof(this.StockAdjustmentCode), ref fStockAdjustmentCode, value); }
        }
        /// <summary>
        /// The date is excluded from cloning, so a copy keeps the working date set in
        /// AfterConstruction. The posting period and cutoff rules validate it, and it also feeds
        /// code generation through AutoDocCode.
        /// </summary>
        [RulePostingPeriod]
        [RuleCutoffDate]
        [DisplayName("Date")]
        [ExcelTemplateMember]
        [NonCloneable]
        public DateTime StockAdjustmentDate {
            get { return fStockAdjustmentDate; }
            set { SetPropertyValue(nameof(this.StockAdjustmentDate), ref fStockAdjustmentDate, value); }
        }
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor"), ModelDefault("Width", "400")]
        [ExcelTemplateMember]
        [Size(250)]
        public string Description {
            get { return fDescription; }
            set { SetPropertyValue(nameof(this.Description), ref fDescription, value); }
        }
        /// <summary>
        /// There is no Size attribute here, so the default XPO string length applies.
        /// </summary>
        [DisplayName("Ref #")]
        [ExcelTemplateMember]
        public string ReferenceNo {
            get { return fReferenceNo; }
            set { SetPropertyValue(nameof(this.ReferenceNo), ref fReferenceNo, value); }
        }
        [VisibleInListView(false)]
        [DisplayName("Title 1")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title {
            get { return fTitle; }
            set { SetPropertyValue(nameof(this.Title), ref fTitle, value); }
        }
        /// <summary>
        /// There is no backing field here; the value is kept in XPO's own property store through
        /// GetPropertyValue and SetPropertyValue.
        /// </summary>
        [VisibleInListView(false), DisplayName("Title 2"), ExcelTemplateMember]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [Size(255)]
        public string Title2 {
            get { return GetPropertyValue<string>(nameof(Title2)); }
            set { SetPropertyValue(nameof(Title2), value); }
        }
        [VisibleInListView(false), Size(50)]
        [ExcelTemplateMember]
        public string Ref1 {
            get { return fRef1; }
            set { SetPropertyValue(nameof(this.Ref1), ref fRef1, value); }
        }
        [VisibleInListView(false), Size(50)]
        [ExcelTemplateMember]
        public string Ref2 {
            get { return fRef2; }
            set { SetPropertyValue(nameof(this.Ref2), ref fRef2, value); }
        }
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark1 {
            get { return fRemark1; }
            set { SetPropertyValue(nameof(this.Remark1), ref fRemark1, value); }
        }
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark2 {
            get { return fRemark2; }
            set { SetPropertyValue(nameof(this.Remark2), ref fRemark2, value); }
        }
        /// <summary>
        /// Only active projects are offered. ImmediatePostData sends a change at once, and the
        /// project is one of the inputs to code generation through AutoDocCode.
        /// </summary>
        [ImmediatePostData()]
        [VisibleInListView(false)]
        [DataSourceCriteria("IsActive = True")]
        [Persistent("ProjectId"), RuleCompulsorySelectProject]
        [ExcelTemplateMember]
        public Project Project {
            get { return fProject; }
            set { SetPropertyValue(nameof(this.Project), ref fProject, value); }
        }
        /// <summary>
        /// The total is filled by the named calculator and is read-only in views.
        /// </summary>
        [DisplayName("Total Amt"), ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(PelriNo.Calculators.MasterCalculators.StockTotalAmountCalculator))]
        public decimal TotalAmount {
            get { return fTotalAmount; }
            set { SetPropertyValue(nameof(this.TotalAmount), ref fTotalAmount, value); }
        }
        /// <summary>
        /// This flag drives the red appearance on the class and the status text returned by
        /// GetObjectStatus.
        /// </summary>
        [DisplayName("Cancelled"), VisibleInListView(false)]
        [ExcelTemplateMember]
        public bool IsCancelled {
            get { return fIsCancelled; }
            set { SetPropertyValue(nameof(this.IsCancelled), ref fIsCancelled, value); }
        }
        [VisibleInListView(false), DisplayName("Location")]
        [Persistent("StockLocationId"), RuleCompulsorySelectLocation]
        [ExcelTemplateMember]
        public StockLocations StockLocation {
            get { return fStockLocation; }
            set { SetPropertyValue(nameof(this.StockLocation), ref fStockLocation, value); }
        }
        [VisibleInListView(false)]
        [Persistent("CostCentreId"), RuleCompulsorySelectCostCentre]
        [DataSourceCriteria("IsActive = True")]
        [ExcelTemplateMember]
        public CostCentre CostCentre {
            get { return fCostCentre; }
            set { SetPropertyValue(nameof(this.CostCentre), ref fCostCentre, value); }
        }
        [EditorAlias("MemoPropertyEditor"), VisibleInListView(false)]
        [ExcelTemplateMember]
        [Size(SizeAttribute.Unlimited)]
        public string Notes {
            get { return fNotes; }
            set { SetPropertyValue(nameof(this.Notes), ref fNotes, value); }
        }
        /// <summary>
        /// The collection is aggregated, so attachment links are owned by this document.
        /// </summary>
        [Aggregated()]
        public XPCollection<AttachmentLink> Files {
            get {
                // The attachment collection is created on first access and reused afterwards.
                if (this._Files == null) { _Files = new AttachmentCollection(this); }
                return this._Files;
            }
        }
        /// <summary>
        /// This returns the same value as DocInfoPrintCount and is hidden from both views.
        /// </summary>
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public int PrintCount {
            // Returns 0 when there is no document info row, since FirstOrDefault gives the default
            // for int.
            get => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
        }
        /// <summary>
        /// Add and remove are disabled and cloning skips the collection, so a copy gets its own
        /// document info rather than sharing the source's rows.
        /// </summary>
        [Aggregated, DevExpress.ExpressApp.CollectionOperationSet(AllowAdd = false, AllowRemove = false), VisibleInListView(false), VisibleInDetailView(false), NonCloneable()]
        public XPCollection<DocumentInfo> DocumentInfo {
            get {
                // The filter uses the id as it is on first access; OnSaved reloads this collection
                // after each save.
                if (this._DocumentInfo == null) this._DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id));
                return this._DocumentInfo;
            }
        }
        public virtual string GetObjectStatus() {
            string objectStatus = string.Empty;
            // Returns an empty string for a document that is not cancelled.
            if (this.IsCancelled) objectStatus = CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            return objectStatus;
        }
        /// <summary>
        /// The list names both the header table and the detail table for this document.
        /// </summary>
        public TableType[] TableTypes() {
            return new TableType[]{TableType.StockAdjustments, TableType.StockAdjustmentDetails};
        }

        /// <summary>
        /// The explicit interface members below forward to the public properties, so the document
        /// can be used through each interface without adding new public names.
        /// </summary>
        Guid IBaseObject.Id {
            get {
                return Id;
            }
        }

        string IDocBase.DocCode {
            get {
                return this.StockAdjustmentCode;
            }
        }

        DateTime IDocDate.DocDate {
            get {
                return StockAdjustmentDate;
            }
            // The setter goes through the property, so change tracking, OnChanged and the date
            // rules apply as they would for a direct edit.
            set {
                StockAdjustmentDate = value;
            }
        }

        string IDocBase.Description {
            get {
                return Description;
            }
        }

        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting() {
            // Each detail line is posted as a stock transaction item; ToArray takes a snapshot, so
            // later changes to the collection do not affect the returned list.
            return this.StockAdjustmentDetailsCollection.ToArray();
        }

        Project IMasterProject.Project {
            get {
                return Project;
            }
        }

        /// <summary>
        /// Each Details member returns a new array of the detail lines, cast to the item type that
        /// interface expects, so every call copies the collection.
        /// </summary>
        IList<IDetailProject> IMasterProject.Details {
            get {
                return StockAdjustmentDetailsCollection.ToArray();
            }
        }

        CostCentre IMasterCostCentre.CostCentre {
            get {
                return this.CostCentre;
            }
        }

        IList<IDetailCostCentre> IMasterCostCentre.Details {
            get {
                return StockAdjustmentDetailsCollection.ToArray();
            }
        }


        StockLocations IMasterLocation.Location {
            get { return StockLocation; }
        }

        IList<IDetailLocation> IMasterLocation.Details {
            get {
                return StockAdjustmentDetailsCollection.ToArray();
            }
        }

        IList<ISerialNumber> ISerialNumberDocBase.SerialNumbers {
            get {
                if (StockAdjustmentDetailsCollection != null) {
                    // Returns one entry per detail line, each treated as a serial number holder.
                    var result = StockAdjustmentDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return result;
                }
                return null;
            }
        }

        Guid INegativeStockControl.DocumentId {
            get {
                return this.Id;
            }
        }

        /// <summary>
        /// Cast is lazy; the detail lines are read and converted only when the caller enumerates
        /// the result, so the caller sees the collection as it is at that moment.
        /// </summary>
        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems {
            get {
                return StockAdjustmentDetailsCollection.Cast<INegativeStockControlItem>();
            }
        }

        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems {
            get {
                return StockAdjustmentDetailsCollection.Cast<INegativeBatchNoItem>();
            }
        }

        Guid IStockReorderLevelControl.DocumentId {
            get {
                return this.Id;
            }
        }

        IEnumerable<IStockReorderLevelControlItem> IStockReorderLevelControl.StockReorderControlItems {
            get {
                return StockAdjustmentDetailsCollection.Cast<IStockReorderLevelControlItem>();
            }
        }

        /// <summary>
        /// Unlike the ToArray members, this returns the live detail collection itself, not a copy.
        /// </summary>
        IList IMasterObject.DetailsCollection => this.StockAdjustmentDetailsCollection;

        /// <summary>
        /// The message is non-persistent and shown in red bold text; it is hidden from both views.
        /// </summary>
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold)]
        public string Message { get; set; }

        string IUniqueKey.GetCurrentCode() {
            return StockAdjustmentCode;
        }

        void IUniqueKey.GetNextCode() {
            // Replaces the current code with a fresh one from the same generator used on save,
            // which lets a caller retry after a duplicate code.
            StockAdjustmentCode = AutoCodeGenerator.GenerateNextDocCode(Session, this.ClassInfo, this.StockAdjustmentDate, this.Project);
        }

        string IUniqueKey.TableName {
            // This must match the TableName given in AutoDocCode on StockAdjustmentCode so both
            // code paths use the same numbering.
            get => "StockAdjustments";
        }

        /// <summary>
        /// The column name and the property name are the same here.
        /// </summary>
        string IUniqueKey.DocCodeColumnName {
            get => nameof(StockAdjustmentCode);
        }

        string IUniqueKey.DocCodePropertyName {
            get => nameof(StockAdjustmentCode);
        }

        #region Document Info
        public string FirstCreatedUser {
            get {
                // Only the first document info row is read, and null is returned when there is no
                // row or no user.
                var result = DocumentInfo.Select(o => o.FirstCreatedUser).FirstOrDefault();
                if (result == null) return null;
                return result.UserName;
            }
        }
        /// <summary>
        /// The cast to a nullable date makes an empty collection give null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? FirstCreatedDate {
            get {
                var result = DocumentInfo.Select(o => (DateTime?)o.FirstCreatedDate).FirstOrDefault();
                if (result == null) return null;
                return result;
            }
        }
        /// <summary>
        /// This follows the same pattern as FirstCreatedUser: the first row only, and null when
        /// there is no row or no user.
        /// </summary>
        public string LastModifiedUser {
            get {
                var result = DocumentInfo.Select(o => o.LastModifiedUser).FirstOrDefault();
                if (result == null) return null;
                return result.UserName;
            }
        }
        public DateTime? LastModifiedDate {
            get {
                // Null when there is no document info row, because the nullable date defaults to
                // null.
                var result = DocumentInfo.Select(o => (DateTime?)o.LastModifiedDate).FirstOrDefault();
                if (result == null) return null;

                return result;
            }
        }
        /// <summary>
        /// This returns the same value as PrintCount, which is 0 when no document info row exists.
        /// </summary>
        public int DocInfoPrintCount {
            get => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
        }
        #endregion
    }
}
