/*
 * Stock-out document stored through XPO: a header with code, date, location, cost centre, project
 * and free-text fields, plus an aggregated collection of detail lines. When
 * ObjectSpaceHelper.IsRoot reports true and the object is not being deleted, saving fills a blank
 * code from the date and project and then posts the document through StockPostingHelper. Deleting
 * removes postings, serial-number rows and document-info rows keyed by Id. Most interfaces are
 * implemented explicitly by handing back the detail collection or header fields, so shared stock
 * services can work on the document without knowing its type. Audit properties read the first row
 * of a lazily loaded DocumentInfo collection filtered by Id.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.SerialNumber;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Deleting is only warned against, not blocked, when any detail line has Transferred above
    /// zero; cancelled documents are shown with every item in red.
    /// </summary>
    [SysaVelModule(ModuleValue.Ordering)]
    [NavigationItem("Stocks")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Stock Outs")]
    [ImageName("StockOuts")]
    [DefaultProperty("StockOutCode")]
    [FriendlyKeyProperty("StockOutCode")]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "True")]
    [UserDefaultValue("StockLocation", "Location")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("Project", "Project")]
    [Appearance("HighlightCancelledSOUTObject", FontColor = "Red", Criteria = "IsCancelled = True", TargetItems = "*")]
    [RuleCriteria(DefaultContexts.Delete, "StockOutDetailsCollection[Transferred > 0].Count() == 0", 
        CustomMessageTemplate = "{StockOutCode} has been transferred.", ResultType = ValidationResultType.Warning)]
    [CopyAlias("StkDocHeader")]
    [OnlineVideo(typeof(StockOuts))]
    public class StockOuts : XPBaseObject, IStockDocBase, ICancellable, IMasterObject, IMasterProject, IMasterCostCentre, ISerialNumberDoc, ISerialNumberDocStockOut,
        INegativeStockControl, IMasterLocation, IStockReorderLevelControl, INegativeBatchNoControl, ITransferToInfo, INotifyMessage, IDefaultStockListView, ISupportStockLastPrices,
        IStockBundleMasterObject, IUniqueKey, ISupportProjectHeader, ISupportNotDiscSubItems, IIsStockType, ISupportStockPosting, IStockPostingDoc,
        ISupportUserDefaultSettingStock, ISupportUserDefaultSetting
    {
        #region ctor
        public StockOuts(Session session) : base(session) { }
        /// <summary>
        /// Runs only for newly created objects, so loaded documents keep their stored Id and date;
        /// the new date comes from AppData.WorkingDate.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // A non-empty Id is needed before the first save, because the DocumentInfo filter and
            // the serial-number cleanup both match on it.
            Id = Guid.NewGuid();
            StockOutDate = AppData.WorkingDate;
        }
        protected override void OnSaving()
        {
            // Code generation and posting are skipped for deleted objects and when
            // ObjectSpaceHelper.IsRoot returns false; both run before base.OnSaving.
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                // A code the user typed is kept; only a null or empty code is replaced by the
                // generator, which uses the current date and project.
                if (string.IsNullOrEmpty(StockOutCode))
                    StockOutCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, StockOutDate, Project);

                StockPostingHelper.PostDoc(Session, this);
            }
            base.OnSaving();
        }
        protected override void OnSaved()
        {
            // The null-conditional reload touches DocumentInfo only if it was already loaded, so a
            // save does not force a query for it.
            _DocumentInfo?.Reload();
            base.OnSaved();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Captures the date as loaded: the guard needs DefaultTransactionDate to still be
            // MinValue, so only the first change on an existing document records it. If a document
            // loaded with date A is changed to B and then to C, the value stays A. New objects are
            // excluded by the IsNew check.
            if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(StockOutDate)) 
                DefaultTransactionDate = (DateTime)oldValue;
        }
        protected override void OnDeleting()
        {
            // Postings are cleaned up for every delete; the serial-number and document-info
            // deletes run only for a non-empty Id, so a Guid.Empty filter is never used to select
            // rows.
            StockPostingHelper.CleanUpByDocId(this.Session, this.Id);
            if (Id != Guid.Empty)
            {
                var serialNumbers = new XPCollection<StockOutSerialNo>(Session, new BinaryOperator("DocId", Id));
                Session.Delete(serialNumbers);
                Session.Delete(DocumentInfo);
            }
            base.OnDeleting();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Not persisted, so every load starts again at MinValue and OnChanged can record a fresh
        /// original date.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        [NonCloneable]
        [VisibleInListView(false)]
        [DisplayName("Transfer To")]
        [ModelDefault("AllowEdit", "False")]
        [Size(3000)]
        [EditorAlias("TransferToInfoPropertyEditor")]
        public string TransferToInfo { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }
        /// <summary>
        /// IDocBase and IDocDate let shared rules read the header; writing DocDate writes
        /// StockOutDate, and the cutoff-date rule sits on this member.
        /// </summary>
        string IDocBase.DocCode => StockOutCode;
        [RuleCutoffDate]
        DateTime IDocDate.DocDate { get => StockOutDate; set => StockOutDate = value; }
        /// <summary>
        /// Only lines that have a stock and a non-zero quantity are posted; negative quantities are
        /// kept, and lines without a stock are dropped.
        /// </summary>
        System.Collections.Generic.IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return StockOutDetailsCollection.Where(o => o.Stock != null && o.Qty != 0).ToList<IStockTransactionItem>();
        }
        /// <summary>
        /// Builds a comma-separated status in the fixed order Cancelled, Transferred, past. A
        /// cancelled and past document gives the two display texts joined by ", ", and a document
        /// with none of the three gives an empty string.
        /// </summary>
        public virtual string GetObjectStatus()
        {
            var objectStatus = string.Empty;
            if (IsCancelled)
                objectStatus += (objectStatus == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            // Transferred is reported when at least one detail line has Transferred above zero,
            // the same test the delete warning uses.
            if (StockOutDetailsCollection.Where(o => o.Transferred > 0).Count() > 0)
                objectStatus += (objectStatus == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Transferred);
            if (IsPast)
                objectStatus += (objectStatus == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.IsPast);
            return objectStatus;
        }
        public TableType[] TableTypes()
        {
            return new[] { TableType.StockOuts, TableType.StockOutDetails };
        }
        Project IMasterProject.Project => this.Project;
        /// <summary>
        /// ToArray gives each caller a new array of the lines as they are at that moment, not a
        /// live view of the collection.
        /// </summary>
        IList<IDetailProject> IMasterProject.Details => StockOutDetailsCollection.ToArray();
        CostCentre IMasterCostCentre.CostCentre => this.CostCentre;
        IList<IDetailCostCentre> IMasterCostCentre.Details => StockOutDetailsCollection.ToArray();
        StockLocations IMasterLocation.Location => this.StockLocation;
        IList<IDetailLocation> IMasterLocation.Details => StockOutDetailsCollection.ToArray();
        /// <summary>
        /// Returns a new list of the detail lines on each read, and null only when the detail
        /// collection itself is null.
        /// </summary>
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (StockOutDetailsCollection != null)
                {
                    var items = StockOutDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return items;
                }
                return null;
            }
        }
        [ExcelTemplateMember]
        [DisplayName("Production"), VisibleInListView(false), NonCloneable]
        public bool IsProduction { get => fIsProduction; set => SetPropertyValue(nameof(IsProduction), ref fIsProduction, value); }
        [Browsable(false)]
        [NonCloneable]
        public bool IsPast { get => fIsPast; set => SetPropertyValue(nameof(IsPast), ref fIsPast, value); }
        /// <summary>
        /// Negative-stock, batch-number and reorder-level checks all receive the same detail lines
        /// and the document Id.
        /// </summary>
        Guid INegativeStockControl.DocumentId => Id;
        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems => StockOutDetailsCollection;
        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems => StockOutDetailsCollection;
        Guid IStockReorderLevelControl.DocumentId => Id;
        IEnumerable<IStockReorderLevelControlItem> IStockReorderLevelControl.StockReorderControlItems => StockOutDetailsCollection;
        IList IMasterObject.DetailsCollection => StockOutDetailsCollection;
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [NonPersistent]
        [Appearance("WebNotifyMsg", FontStyle = FontStyle.Bold, FontColor = "Red")]
        public string Message { get; set; }
        /// <summary>
        /// GetNextCode calls the same generator as OnSaving with the current date and project; the
        /// name properties tell the unique-key logic which table and column to check.
        /// </summary>
        string IUniqueKey.GetCurrentCode() => StockOutCode;
        void IUniqueKey.GetNextCode() => StockOutCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, StockOutDate, Project);
        string IUniqueKey.TableName => "StockOuts";
        string IUniqueKey.DocCodeColumnName => "StockOutCode";
        string IUniqueKey.DocCodePropertyName => "StockOutCode";
        /// <summary>
        /// The audit properties use only the first DocumentInfo row. If there is no row or it has
        /// no user, the user getters return null and the date getters return null through
        /// FirstOrDefault.
        /// </summary>
        public string FirstCreatedUser
        {
            get
            {
                var user = DocumentInfo.Select(o => o.FirstCreatedUser).FirstOrDefault();
                if (user == null) return null; else return user.UserName;
            }
        }
        public DateTime? FirstCreatedDate
        {
            get
            {
                var date = DocumentInfo.Select(o => (DateTime?)Convert.ToDateTime(o.FirstCreatedDate)).FirstOrDefault();
                return date;
            }
        }
        public string LastModifiedUser
        {
            get
            {
                var user = DocumentInfo.Select(o => o.LastModifiedUser).FirstOrDefault();
                if (user == null) return null; else return user.UserName;
            }
        }
        public DateTime? LastModifiedDate
        {
            get
            {
                var date = DocumentInfo.Select(o => (DateTime?)Convert.ToDateTime(o.LastModifiedDate)).FirstOrDefault();
                return date;
            }
        }
        /// <summary>
        /// Gives zero when the document has no DocumentInfo row; PrintCount below reads the same
        /// value.
        /// </summary>
        public int DocInfoPrintCount => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
        #endregion

        #region Fields
        bool fIsProduction;
        bool fIsPast;
        private Guid fId;
        private string fStockOutCode;
        private DateTime fStockOutDate;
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
        private XPCollection<AttachmentLink> _Files;
        private XPCollection<DocumentInfo> _DocumentInfo;

        /// <summary>
        /// Asks the session whether the object has not been saved yet; OnChanged uses this to skip
        /// new documents.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public bool IsNew => Session.IsNewObject(this);
        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id { get => fId; set => SetPropertyValue(nameof(Id), ref fId, value); }
        /// <summary>
        /// A unique index and a uniqueness rule both guard the code; a blank code is allowed while
        /// editing because OnSaving fills it.
        /// </summary>
        [Indexed(Name = "UQ_StockOuts_StockOutCode", Unique = true)]
        [ExcelTemplateMember]
        [DisplayName("Stock Out #")]
        [Size(30)]
        [AutoDocCode(DateField = "StockOutDate", ProjectField = "Project", TableName = "StockOuts")]
        [RuleUniqueValue(CustomMessageTemplate = "Stock Out '{StockOutCode}' already exists.")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable]
        [ImmediatePostData]
        public string StockOutCode { get => fStockOutCode; set => SetPropertyValue(nameof(StockOutCode), ref fStockOutCode, value); }
        /// <summary>
        /// Changes to this date on a saved document are recorded once in DefaultTransactionDate,
        /// and it is also checked against the posting period.
        /// </summary>
        [ExcelTemplateMember]
        [DisplayName("Date")]
        [NonCloneable]
        [RulePostingPeriod]
        public DateTime StockOutDate { get => fStockOutDate; set => SetPropertyValue(nameof(StockOutDate), ref fStockOutDate, value); }
        [ExcelTemplateMember]
        [Size(250)]
        [ModelDefault("Width", "400")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        public string Description { get => fDescription; set => SetPropertyValue(nameof(Description), ref fDescription, value); }
        [ExcelTemplateMember]
        [DisplayName("Ref #")]
        public string ReferenceNo { get => fReferenceNo; set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value); }
        [ExcelTemplateMember]
        [DisplayName("Title 1")]
        [VisibleInListView(false)]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        public string Title { get => fTitle; set => SetPropertyValue(nameof(Title), ref fTitle, value); }
        [ExcelTemplateMember]
        [DisplayName("Title 2")]
        [Size(255)]
        [VisibleInListView(false)]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        public string Title2 { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [Size(50)]
        public string Ref1 { get => fRef1; set => SetPropertyValue(nameof(Ref1), ref fRef1, value); }
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [Size(50)]
        public string Ref2 { get => fRef2; set => SetPropertyValue(nameof(Ref2), ref fRef2, value); }
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        public string Remark1 { get => fRemark1; set => SetPropertyValue(nameof(Remark1), ref fRemark1, value); }
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        public string Remark2 { get => fRemark2; set => SetPropertyValue(nameof(Remark2), ref fRemark2, value); }
        /// <summary>
        /// Filled by StockTotalAmountCalculator and read-only in the UI; it is not summed here.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [DisplayName("Total Amt")]
        [CalculatedValue(typeof(StockTotalAmountCalculator))]
        public decimal TotalAmount { get => fTotalAmount; set => SetPropertyValue(nameof(TotalAmount), ref fTotalAmount, value); }
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [NonCloneable]
        [DisplayName("Cancelled")]
        public bool IsCancelled { get => fIsCancelled; set => SetPropertyValue(nameof(IsCancelled), ref fIsCancelled, value); }
        
        /// <summary>
        /// These three references are stored in the StockLocationId, CostCentreId and ProjectId
        /// columns and can be filled from user defaults through the class-level UserDefaultValue
        /// attributes.
        /// </summary>
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [DisplayName("Location")]
        [Persistent("StockLocationId")]
        [RuleCompulsorySelectLocation]
        public StockLocations StockLocation { get => fStockLocation; set => SetPropertyValue(nameof(StockLocation), ref fStockLocation, value); }
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [Persistent("CostCentreId")]
        [RuleCompulsorySelectCostCentre]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre { get => fCostCentre; set => SetPropertyValue(nameof(CostCentre), ref fCostCentre, value); }
        /// <summary>
        /// ImmediatePostData sends project changes straight away, and the project feeds code
        /// generation, so changing it before the first save can change the generated code.
        /// </summary>
        [ImmediatePostData]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [Persistent("ProjectId")]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        public Project Project { get => fProject; set => SetPropertyValue(nameof(Project), ref fProject, value); }
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        public string Notes { get => fNotes; set => SetPropertyValue(nameof(Notes), ref fNotes, value); }
        /// <summary>
        /// The attachment collection is created on first read and reused for the life of this
        /// instance.
        /// </summary>
        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                if (_Files == null)
                {
                    _Files = new AttachmentCollection(this);
                }

                return _Files;
            }
        }
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false), VisibleInListView(false), VisibleInDetailView(false)]
        [Aggregated(), NonCloneable]
        public XPCollection<DocumentInfo> DocumentInfo => _DocumentInfo ?? (_DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id)));
        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public int PrintCount => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
        /// <summary>
        /// The detail lines are aggregated, so they are saved and deleted together with the header.
        /// The required-field rule means validation fails if the document has no detail lines.
        /// </summary>
        [Aggregated]
        [Association("StockOutDetailsReferencesStockOuts", typeof(StockOutDetails))]
        [RuleRequiredField]
        [ExcelTemplateMember]
        public XPCollection<StockOutDetails> StockOutDetailsCollection => GetCollection<StockOutDetails>(nameof(StockOutDetailsCollection));

        #endregion
    }
}
