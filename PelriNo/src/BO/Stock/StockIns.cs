/*
 * Defines the persistent stock-in document header, with its detail lines, and a small lookup class
 * for stock item types. A new header gets a fresh Guid Id and the working date. When a root,
 * non-deleted header is saved, it fills in a blank code and posts its stock lines. Deleting a
 * header removes its postings, its serial-number rows and its DocumentInfo rows, all found by Id.
 * The DocumentInfo rows are loaded lazily by the same Id, are reloaded after each save, and back
 * the audit and print-count properties. Many interface members present the one detail collection
 * under different item types.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.Helpers;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Utils;
using PelriNo.Calculators.MasterCalculators;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ExpressApp.ConditionalAppearance;
using System.Linq;
using PelriNo.Interfaces;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// The Appearance rule applies to every item ("*") and turns the font red whenever IsCancelled
    /// is true; GetObjectStatus reports the same flag as text.
    /// </summary>
    [SysaVelModule(ModuleValue.Stock)]
    [NavigationItem("Stocks")]
    [VisibleInReports()]
    [System.ComponentModel.DisplayName("Stock Ins")]
    [ImageName("StockIns")]
    [DefaultProperty("StockInCode")]
    [FriendlyKeyProperty("StockInCode")]
    [DefaultClassOptions()]
    [ModelDefault("IsCloneable", "True")]
    [UserDefaultValue("StockLocation","Location")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("Project", "Project")]
    [Appearance("HighlightCancelledSINObject", TargetItems = "*",
        Criteria = "IsCancelled = True",
        FontColor = "Red")]
    [CopyAlias("StkDocHeader")]
    [OnlineVideo(typeof(StockIns))]
    public class StockIns : XPBaseObject, IStockDocBase, IDocDate, ISupportStockPosting, IObjectStatus, IUserDefineField,
        IMultiLocation, ISupportProject, ISupportCostCentre, ICancellable, IMasterObject, IMasterProject, IMasterCostCentre,
        ISerialNumberDocStockIn, IMasterLocation, ISupportInventoryTransferByDoc, ITransferFromInfo, INotifyMessage,
        IDefaultStockListView, IStockBundleMasterObject, IUniqueKey, ISupportProjectHeader, 
        ISupportNotDiscSubItems, IIsStockType, ISupportStockLastPrices, IStockPostingDoc, INegativeStockControl, 
        ISupportUserDefaultSettingStock, ISupportUserDefaultSetting, INegativeBatchNoControl
    {
        #region Fields
        /// <summary>
        /// Key value, set in AfterConstruction so that the Id-based lookups in DocumentInfo and
        /// OnDeleting have a value before the first save.
        /// </summary>
        private Guid fId;
        private string fStockInCode;
        private DateTime fStockInDate;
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
        /// Created on first read of Files and cached for the life of the object.
        /// </summary>
        private XPCollection<AttachmentLink> _Files;
        /// <summary>
        /// Created on first read of DocumentInfo; OnSaved reloads it only if it has already been
        /// created.
        /// </summary>
        private XPCollection<DocumentInfo> _DocumentInfo;
        private bool fIsProduction;
        /// <summary>
        /// Holds the StockInDate an existing document had before its first date change in this
        /// object's lifetime; it stays at MinValue for new documents and for documents whose date
        /// has not changed.
        /// </summary>
        [NonPersistent(), Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        #endregion
        #region Constructors
        
        /// <summary>
        /// XPO uses this constructor both for loading and for creating; AfterConstruction runs only
        /// for newly created objects.
        /// </summary>
        public StockIns(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
            // The default date comes from AppData.WorkingDate rather than the clock; StockInDate
            // is NonCloneable, so a clone does not receive its source's date through cloning.
            StockInDate = AppData.WorkingDate;
        }
        #endregion
        #region Event Handlers
        protected override void OnSaving()
        {
            // Code generation and posting run only when ObjectSpaceHelper.IsRoot holds and the
            // object is not marked for deletion; a deleted document is handled by OnDeleting
            // instead.
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                // A code is generated only when none is present, so a typed or existing code is
                // kept; it is generated at save time from the final date and project.
                if (string.IsNullOrEmpty(StockInCode))
                    StockInCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, StockInDate, this.Project);
                // Posting happens before base.OnSaving and uses the document's own session.
                StockPostingHelper.PostDoc(this.Session, this);
            }
            base.OnSaving(); 
        }
        /// <summary>
        /// Reload object - DocumentInfo
        /// </summary>
        protected override void OnSaved()
        {
            // Refreshes the audit rows after commit so the created and modified properties read
            // current values; if DocumentInfo was never read, the lazy getter loads fresh rows
            // later anyway.
            if (_DocumentInfo != null)
                _DocumentInfo.Reload();
            base.OnSaved();
        }
        protected override void OnDeleting()
        {
            // Postings are removed by Id before the Guid.Empty check, so this step runs for every
            // deletion.
            StockPostingHelper.CleanUpByDocId(Session, this.Id);
            if (this.Id != Guid.Empty)
            {
                // Serial-number rows are linked only by DocId, not by an association, so they have
                // to be queried and deleted explicitly.
                XPCollection<PelriNo.BO.SerialNumber.StockInSerialNo> StockSerialNoCollection = new XPCollection<PelriNo.BO.SerialNumber.StockInSerialNo>(this.Session, new BinaryOperator("DocId", this.Id));
                this.Session.Delete(StockSerialNoCollection);
                // This deletes through the DocumentInfo property, which loads the rows by id if
                // they were not read earlier in this session.
                this.Session.Delete(DocumentInfo);
            }
            base.OnDeleting();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Only the first date change on a loaded document is captured. For example, if the
            // date goes from A to B and then to C, DefaultTransactionDate stays A, because it is
            // no longer MinValue after the first change.
            if (!this.IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(StockInDate)) 
                DefaultTransactionDate = (DateTime)oldValue;
        }
        #endregion
        #region Implementation of IDocBase
        string IDocBase.DocCode => StockInCode;
        #endregion
        #region Implementation of IDocDate
        DateTime IDocDate.DocDate { get { return StockInDate; } set { StockInDate = value; } }
        #endregion
        #region Implementation of ISupportStockPosting
        /// <summary>
        /// Only lines that have a stock item and a non-zero quantity are posted. For example, from
        /// three lines where one has no stock and one has Qty 0, only one is returned; negative
        /// quantities are included.
        /// </summary>
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return StockInDetailsCollection.Where(o => o.Stock != null && o.Qty != decimal.Zero).ToList<IStockTransactionItem>();
        }
        #endregion
        #region Status
        /// <summary>
        /// Returns the localized Cancelled caption for cancelled documents and an empty string
        /// otherwise; subclasses can override it.
        /// </summary>
        public virtual string GetObjectStatus()
        {
            string objectStatus = string.Empty;
            if (this.IsCancelled)
                objectStatus = CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            return objectStatus;
        }
        #endregion
        #region State

        /// <summary>
        /// True until the object is first committed; OnChanged uses it to ignore date edits on
        /// unsaved documents.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public bool IsNew => Session.IsNewObject(this);
        #endregion
        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }
        /// <summary>
        /// The code is unique through both a database index and a validation rule. NonCloneable
        /// leaves a clone's code blank, so OnSaving generates a new one.
        /// </summary>
        [Indexed(Name = "UQ_StockIns_StockInCode", Unique = true), Size(30), RuleUniqueValue(CustomMessageTemplate = "Stock In '{StockInCode}' already exists."), ImmediatePostData()
        , AutoDocCode(DateField = "StockInDate", ProjectField = "Project", TableName = "StockIns"), EditorAlias("SysaVelAutoCodeEditor"), NonCloneable()
        , DisplayName("Stock In #")]
        [ExcelTemplateMember]
        public string StockInCode
        {
            get { return fStockInCode; }
            set { SetPropertyValue(nameof(StockInCode), ref fStockInCode, value); }
        }
        /// <summary>
        /// RulePostingPeriod and RuleCutoffDate validate this date; its first change on a saved
        /// document is recorded in DefaultTransactionDate.
        /// </summary>
        [DisplayName("Date"), NonCloneable(), RulePostingPeriod(), RuleCutoffDate()]
        [ExcelTemplateMember]
        public DateTime StockInDate
        {
            get { return fStockInDate; }
            set { SetPropertyValue(nameof(StockInDate), ref fStockInDate, value); }
        }
        [Size(250), EditorAlias("SysaVelPredefinedValuesPropertyEditor"), ModelDefault("Width", "400")]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }
        [DisplayName("Ref #")]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value); }
        }
        [DisplayName("Title 1"), VisibleInListView(false), EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title
        {
            get { return fTitle; }
            set { SetPropertyValue(nameof(Title), ref fTitle, value); }
        }
        [Size(255), DisplayName("Title 2"), VisibleInListView(false), EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title2
        {
            // Stored through XPO's internal value store instead of a backing field; it persists
            // like the other properties.
            get => GetPropertyValue<string>(nameof(Title2));
            set => SetPropertyValue(nameof(Title2), value);
        }
        [Size(50), VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Ref1
        {
            get { return fRef1; }
            set { SetPropertyValue(nameof(Ref1), ref fRef1, value); }
        }
        [Size(50), VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Ref2
        {
            get { return fRef2; }
            set { SetPropertyValue(nameof(Ref2), ref fRef2, value); }
        }
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark1
        {
            get { return fRemark1; }
            set { SetPropertyValue(nameof(Remark1), ref fRemark1, value); }
        }
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark2
        {
            get { return fRemark2; }
            set { SetPropertyValue(nameof(Remark2), ref fRemark2, value); }
        }
        [ImmediatePostData()]
        [VisibleInListView(false), Persistent("ProjectId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectProject()]
        [DataSourceCriteria("IsActive = True")]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue(nameof(Project), ref fProject, value); }
        }
        /// <summary>
        /// Read-only in the UI; its value is supplied through the CalculatedValue attribute with
        /// StockTotalAmountCalculator.
        /// </summary>
        [ModelDefault("AllowEdit", "false"), DisplayName("Total Amt")]
        [CalculatedValue(typeof(StockTotalAmountCalculator))]
        public decimal TotalAmount
        {
            get { return fTotalAmount; }
            set { SetPropertyValue(nameof(TotalAmount), ref fTotalAmount, value); }
        }
        /// <summary>
        /// NonCloneable, so a cloned document starts out not cancelled.
        /// </summary>
        [ExcelTemplateMember, DisplayName("Cancelled"), VisibleInListView(false), NonCloneable]
        public bool IsCancelled
        {
            get { return fIsCancelled; }
            set { SetPropertyValue(nameof(IsCancelled), ref fIsCancelled, value); }
        }
        [DisplayName("Location"), VisibleInListView(false), Persistent("StockLocationId"), RuleCompulsorySelectLocation()]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            get { return fStockLocation; }
            set { SetPropertyValue(nameof(StockLocation), ref fStockLocation, value); }
        }
        [VisibleInListView(false), Persistent("CostCentreId"), RuleCompulsorySelectCostCentre()]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue(nameof(CostCentre), ref fCostCentre, value); }
        }
        [Size(SizeAttribute.Unlimited), EditorAlias("MemoPropertyEditor")]
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        public string Notes
        {
            get { return fNotes; }
            set { SetPropertyValue(nameof(Notes), ref fNotes, value); }
        }
        #region Implementation of IBaseObject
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
        #endregion
        #region Implementation of ISupportDocBase
        [CollectionOperationSet(AllowRemove = false, AllowAdd = false), VisibleInListView(false), VisibleInDetailView(false), Aggregated, NonCloneable()]
        public XPCollection<DocumentInfo> DocumentInfo => _DocumentInfo ?? (_DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id)));
        #endregion
        /// <summary>
        /// Aggregated, so the detail lines belong to the header and are deleted with it;
        /// RuleRequiredField on this collection asks for at least one line.
        /// </summary>
        [Association("StockInDetailsReferencesStockIns", typeof(StockInDetails)), Aggregated, RuleRequiredField()]
        [ExcelTemplateMember]
        public XPCollection<StockInDetails> StockInDetailsCollection => GetCollection<StockInDetails>(nameof(StockInDetailsCollection));
        [DisplayName("Transfer From"), EditorAlias("TransferFromInfoPropertyEditor"), NonCloneable(), VisibleInListView(false), ModelDefault("AllowEdit", "False"), Size(3000)]
        public string TransferFromInfo { 
            get => GetPropertyValue<string>(nameof(TransferFromInfo));
            set => SetPropertyValue(nameof(TransferFromInfo), value); 
        }
        /// <summary>
        /// ToArray copies the current lines into a new array, so later edits to the collection do
        /// not show in a list already returned; the same applies to the project, cost-centre and
        /// location views below.
        /// </summary>
        IList<IInventoryTransferTo> ISupportInventoryTransferByDoc.Details => StockInDetailsCollection.ToArray();
        /// <summary>
        /// Returns the header and detail table types, in that order.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.StockIns, TableType.StockInDetails };
        }
        
        #region Implementation of IMasterProject
        Project IMasterProject.Project => Project;
        IList<IDetailProject> IMasterProject.Details => StockInDetailsCollection.ToArray();
        #endregion
        #region Implementation of IMasterCostCentre
        CostCentre IMasterCostCentre.CostCentre => this.CostCentre;
        IList<IDetailCostCentre> IMasterCostCentre.Details => StockInDetailsCollection.ToArray();
        #endregion
        #region Implementation of IMasterLocation
        StockLocations IMasterLocation.Location => StockLocation;
        IList<IDetailLocation> IMasterLocation.Details => StockInDetailsCollection.ToArray();
        #endregion
        #region Implementation of ISerialNumberDocStockIn
        /// <summary>
        /// Builds a new list on each read, with one entry per detail line in collection order,
        /// viewed as ISerialNumber.
        /// </summary>
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (this.StockInDetailsCollection != null)
                {
                    List<ISerialNumber> StockSerialNumbers = StockInDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return StockSerialNumbers;
                }
                return null;
            }
        }
        #endregion

        [ExcelTemplateMember, DisplayName("Production"), VisibleInListView(false), NonCloneable]
        public bool IsProduction
        {
            get { return fIsProduction; }
            set { SetPropertyValue(nameof(IsProduction), ref fIsProduction, value); }
        }
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public int PrintCount
        {
            // Takes the print count of the first DocumentInfo row, or 0 when there are no rows.
            get { return DocumentInfo.Select(o => o.PrintCount).FirstOrDefault(); }
        }

        #region Implementation of IMasterObject

        /// <summary>
        /// Unlike the ToArray views, this returns the live collection, so changes made through it
        /// affect the document.
        /// </summary>
        IList IMasterObject.DetailsCollection => StockInDetailsCollection;

        #endregion

        #region Implementation of INotifyMessage

        /// <summary>
        /// Not persisted and hidden from the standard views; it is shown in bold red through the
        /// label editor.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false), Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold), EditorAlias("SysaVelLabelPropertyEditor")]
        public string Message { get; set; }

        #endregion
        #region Implementation of IUniqueKey
        string IUniqueKey.GetCurrentCode()
        {
            return StockInCode;
        }
        /// <summary>
        /// Unlike OnSaving, this regenerates the code even when one is already set, using the
        /// current date and project.
        /// </summary>
        void IUniqueKey.GetNextCode()
        {
            StockInCode = AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, StockInDate, this.Project);
        }
        /// <summary>
        /// nameof ties these names to the class and property names, so renaming them changes the
        /// values.
        /// </summary>
        string IUniqueKey.TableName => nameof(StockIns);
        string IUniqueKey.DocCodeColumnName => nameof(StockInCode);
        string IUniqueKey.DocCodePropertyName => nameof(StockInCode);
        #endregion
        #region Implementation of INegativeStockControl
        Guid INegativeStockControl.DocumentId => Id;
        /// <summary>
        /// Cast is lazy, so a detail line that does not implement the item interface throws
        /// InvalidCastException only when enumerated.
        /// </summary>
        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems => StockInDetailsCollection.Cast<INegativeStockControlItem>();
        #endregion
        #region INegativeBatchNoControl Members

        /// <summary>
        /// Same lazy cast as the stock control items, here viewed as batch-number items.
        /// </summary>
        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems => StockInDetailsCollection.Cast<INegativeBatchNoItem>();

        #endregion
        #region Last Created Modified Info
        public string FirstCreatedUser
        {
            get 
            {
                // Uses the first DocumentInfo row; the result is null when there is no row or the
                // row has no user.
                var val = DocumentInfo.Select(o => o.FirstCreatedUser).FirstOrDefault();
                return val == null ? null : val.UserName;
            }
        }
        public DateTime? FirstCreatedDate
        {
            get 
            {
                // The cast to DateTime? makes FirstOrDefault return null instead of
                // DateTime.MinValue when there are no rows.
                var val = DocumentInfo.Select(o => (DateTime?)o.FirstCreatedDate).FirstOrDefault();
                return val;
            }
        }
        public string LastModifiedUser
        {
            get 
            {
                // Same rule as FirstCreatedUser: first row only, and null when there is no row or
                // no user.
                var val = DocumentInfo.Select(o => o.LastModifiedUser).FirstOrDefault();
                return val == null ? null : val.UserName;
            }
        }
        public DateTime? LastModifiedDate
        {
            get 
            {
                // Same nullable cast as FirstCreatedDate, so a missing row yields null.
                var val = DocumentInfo.Select(o => (DateTime?)o.LastModifiedDate).FirstOrDefault();
                return val;
            }
        }
        /// <summary>
        /// Same value as PrintCount, read from the first DocumentInfo row, with 0 when there is
        /// none.
        /// </summary>
        public int DocInfoPrintCount
        {
            get { return DocumentInfo.Select(o => o.PrintCount).FirstOrDefault(); }
        }
        #endregion
    }
    /// <summary>
    /// A simple persistent lookup of stock item type codes; unlike StockIns, it does not assign its
    /// Id in AfterConstruction.
    /// </summary>
    [DefaultProperty("ItemTypeCode"), FriendlyKeyProperty("ItemTypeCode")]
    public class StockItemTypes : XPBaseObject
    {
        #region Fields
        private Guid fId;
        private string fItemTypeCode;
        private string fDescription;
        private bool fIsDefault;
        #endregion
        #region Constructors
        public StockItemTypes(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        #endregion

        /// <summary>
        /// Key(true) asks XPO to generate the Guid when the object is saved.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }
        /// <summary>
        /// Limited to 20 characters, and it serves as the default and friendly key property.
        /// </summary>
        [Size(20)]
        public string ItemTypeCode
        {
            get { return fItemTypeCode; }
            set { SetPropertyValue(nameof(ItemTypeCode), ref fItemTypeCode, value); }
        }
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }
        public bool IsDefault
        {
            get { return fIsDefault; }
            set { SetPropertyValue(nameof(IsDefault), ref fIsDefault, value); }
        }
    }
}
