using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Sales;
using PelriNo.BO.SerialNumber;
using PelriNo.Calculators;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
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
    /// The appearance rules colour every item red while the document is cancelled, and lock
    /// Project, CostCentre and StockLocation once ReferenceNo holds text. A non-empty ReferenceNo
    /// is what marks the document as transferred.
    /// </summary>
    [SysaVelModuleV2(ModuleValue2.Stocks)]
    [SecurityType(typeof(StockTakeAdjustment))]
    [NavigationItem("Stocks")]
    [VisibleInReports]
    [FriendlyKeyProperty("StockTakeAdjustmentCode")]
    [System.ComponentModel.DisplayName("Stock Take Adjustment")]
    [ImageName("Stocks")]
    [DefaultProperty("StockTakeAdjustmentCode")]
    [DocType("StockTakeAdjustment")]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "False")]
    [Appearance("StockTakeAdjustment_HiddenActions", AppearanceItemType = "Action", TargetItems = "CloneObject", Visibility = ViewItemVisibility.Hide)]
    [UserDefaultValue("StockLocation", "Location")]
    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [Appearance("HighlightCancelledStockTakeAdjustmentObject", TargetItems = "*", Criteria = "IsCancelled = True", FontColor = "Red")]
    [Appearance("StockTakeAdjustmentTransferred",
        TargetItems = "Project;CostCentre;StockLocation",
        Criteria = "ReferenceNo != '' And ReferenceNo != null", Enabled = false)]
    public class StockTakeAdjustment : XPBaseObject, IStockDocBase, IDocBase, IBaseObject, IDocDate, ISupportStockPosting, IObjectStatus, IReferenceComplex, IReferenceSimple, IUserDefineField, IMultiLocation, ICancellable, IMasterObject, ISerialNumberDoc, ISerialNumberDocBase, ISerialNumberDocStockInOut, INegativeStockControl, INegativeBatchNoControl, INotifyMessage, IUniqueKey, ISupportProjectHeader, IMasterProject, ISupportDocBase, IIsStockType, ISupportStockLastPrices, IStockPostingDoc, ISupportUserDefaultSettingStock, ISupportUserDefaultSetting
    {
        // Captures the date an existing document had before the first change to
        // StockTakeAdjustmentDate made through this instance. OnChanged sets it only while it is
        // still MinValue, so later changes never overwrite it. It stays MinValue for new documents
        // and when the date is never changed.
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        public StockTakeAdjustment(Session session)
            : base(session)
        {
        }

        // XPO calls this only for newly created objects, not for ones loaded from the database.
        // The Id is assigned here, before the first save, so lookups keyed on Id (DocumentInfo,
        // serial numbers, posting cleanup) already have a real value.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
            StockTakeAdjustmentDate = AppData.WorkingDate;
        }

        // Code generation and posting run only for a root object that is not being deleted. The
        // code is generated before PostDoc, so posting runs with the final document code already
        // set.
        protected override void OnSaving()
        {
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                // A code the user typed is kept as is. Uniqueness is enforced by the unique index
                // and the RuleUniqueValue attribute on the property.
                if (string.IsNullOrEmpty(StockTakeAdjustmentCode))
                    StockTakeAdjustmentCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, StockTakeAdjustmentDate, Project);

                StockPostingHelper.PostDoc(Session, this);
            }

            base.OnSaving();
        }

        // _DocumentInfo is reloaded only if it was already created. A cached collection would
        // otherwise keep stale values, such as PrintCount, after the save.
        protected override void OnSaved()
        {
            if (_DocumentInfo != null) _DocumentInfo.Reload();
            base.OnSaved();
        }

        protected override void OnDeleting()
        {
            // Walks every detail line's matched stock takes and marks them as not transferred, so
            // they can be picked up again after this document is gone.
            foreach (StockTakeAdjustmentDetails stkAdjDetl in StockTakeAdjustmentDetailsCollection)
            {
                foreach (StockTakeLinks StkMatched in stkAdjDetl.StockTakeLinksCollection)
                {
                    // The stock take is fetched by key in this session, so the flag change is
                    // saved together with the delete.
                    StockTake stkTake = Session.GetObjectByKey<StockTake>(StkMatched.MatchedStockTake.Id);
                    if (stkTake != null)
                        stkTake.IsTransferred = false;
                }
            }

            // An empty Id means no serial-number rows could have been stored under it, so the
            // query is skipped.
            if (this.Id != Guid.Empty)
            {
                var stockInSrNos = new XPCollection<StockInSerialNo>(Session, new BinaryOperator("DocId", this.Id), new SortProperty[] { });
                Session.Delete(stockInSrNos);
            }

            // Posting cleanup runs before base.OnDeleting, while Id is still readable on this
            // object.
            StockPostingHelper.CleanUpByDocId(Session, Id);
            base.OnDeleting();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Changes made while loading from the database or while saving are ignored. Without
            // this check, simply loading the document would rewrite the linked stock takes.
            if (!IsLoading && !IsSaving)
            {
                // Cancelling releases the matched stock takes, and un-cancelling claims them
                // again. For example, IsCancelled set to true makes each linked stock take's
                // IsTransferred false, and setting it back to false makes them true.
                if (propertyName == nameof(IsCancelled))
                {
                    foreach (StockTakeAdjustmentDetails stkAdjDetl in StockTakeAdjustmentDetailsCollection)
                    {
                        foreach (StockTakeLinks StkMatched in stkAdjDetl.StockTakeLinksCollection)
                        {
                            StockTake stkTake = Session.GetObjectByKey<StockTake>(StkMatched.MatchedStockTake.Id);
                            if (stkTake != null)
                                stkTake.IsTransferred = !IsCancelled;
                        }
                    }
                }

                // Example: an existing document dated day A is changed to day B and then to day C.
                // The first change stores A (the old value), and the second change leaves A in
                // place because the field is no longer MinValue.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(StockTakeAdjustmentDate))
                    DefaultTransactionDate = (DateTime)oldValue;
            }
        }

        #region IDocBase Members
        // Shared document code reads the code and date through these mappings rather than through
        // the class-specific property names.
        string IDocBase.DocCode => StockTakeAdjustmentCode;
        #endregion

        #region IDocDate Members
        DateTime IDocDate.DocDate { get => StockTakeAdjustmentDate; set => StockTakeAdjustmentDate = value; }
        #endregion

        #region IObjectStatus
        // Returns the localized Cancelled caption for cancelled documents and an empty string
        // otherwise.
        public virtual string GetObjectStatus()
        {
            return IsCancelled ? CaptionHelper.GetDisplayText(ObjectStatus.Cancelled) : string.Empty;
        }
        #endregion

        #region IStockDocBase
        // Lists the header table type first, then the detail table type, as the two tables this
        // document's stock data spans.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.StockTakeAdjustment, TableType.StockTakeAdjustmentDetails };
        }
        #endregion

        #region NonPersistent Properties
        [NonPersistent, Browsable(false)]
        public bool IsNew => Session.IsNewObject(this);
        #endregion

        #region Persistent Properties
        // Key(true) asks XPO to generate the key, but AfterConstruction already assigns a Guid, so
        // new objects arrive with one set.
        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get => GetPropertyValue<Guid>(nameof(Id));
            set => SetPropertyValue(nameof(Id), value);
        }

        // The code is at most 30 characters and must be unique, enforced both by a database unique
        // index and by the validation rule.
        [Size(30), Indexed(Name = "UQ_StockTakeAdjustment_StockTakeAdjustmentCode", Unique = true)]
        [RuleUniqueValue(CustomMessageTemplate = "Stock Take Adjustment '{StockTakeAdjustmentCode}' already exists.")]
        [AutoDocCode(DateField = nameof(StockTakeAdjustmentDate), ProjectField = nameof(Project), TableName = "StockTakeAdjustment")]
        [EditorAlias("SysaVelAutoCodeEditor")][NonCloneable]
        [ImmediatePostData]
        [DisplayName("Stock Take Adjustment #")]
        [ExcelTemplateMember]
        public string StockTakeAdjustmentCode
        {
            get => GetPropertyValue<string>(nameof(StockTakeAdjustmentCode));
            set => SetPropertyValue<string>(nameof(StockTakeAdjustmentCode), value);
        }

        [RuleRequiredField]
        [RulePostingPeriod]
        [RuleCutoffDate]
        [NonCloneable]
        [DisplayName("Date")]
        [ExcelTemplateMember]
        public DateTime StockTakeAdjustmentDate
        {
            get => GetPropertyValue<DateTime>(nameof(StockTakeAdjustmentDate));
            set => SetPropertyValue<DateTime>(nameof(StockTakeAdjustmentDate), value);
        }

        [Size(250)]
        [ModelDefault("Width", "400")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Description
        {
            get => GetPropertyValue<string>(nameof(Description));
            set => SetPropertyValue<string>(nameof(Description), value);
        }

        // Holds the source of the transfer as text of up to 3000 characters. Any non-empty value
        // disables editing of Project, CostCentre and StockLocation through the class-level
        // appearance rule.
        [Size(3000)]
        [DisplayName("Transfer From")][NonCloneable]
        [ExcelTemplateMember]
        [EditorAlias("StockTakeAdjustmentReferenceNoPropertyEditor")]
        public string ReferenceNo
        {
            get => GetPropertyValue<string>(nameof(ReferenceNo));
            set => SetPropertyValue<string>(nameof(ReferenceNo), value);
        }

        [VisibleInListView(false), Size(255), DisplayName("Title 1")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title
        {
            get => GetPropertyValue<string>(nameof(Title));
            set => SetPropertyValue<string>(nameof(Title), value);
        }

        [VisibleInListView(false), Size(255), DisplayName("Title 2")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title2
        {
            get => GetPropertyValue<string>(nameof(Title2));
            set => SetPropertyValue<string>(nameof(Title2), value);
        }

        [VisibleInListView(false), Size(255), DisplayName("Ref 1")]
        [ExcelTemplateMember]
        public string Reference1
        {
            get => GetPropertyValue<string>(nameof(Reference1));
            set => SetPropertyValue<string>(nameof(Reference1), value);
        }

        [VisibleInListView(false), Size(255), DisplayName("Ref 2")]
        [ExcelTemplateMember]
        public string Reference2
        {
            get => GetPropertyValue<string>(nameof(Reference2));
            set => SetPropertyValue<string>(nameof(Reference2), value);
        }

        [VisibleInListView(false), Size(150)]
        [ExcelTemplateMember]
        public string Remarks
        {
            get => GetPropertyValue<string>(nameof(Remarks));
            set => SetPropertyValue<string>(nameof(Remarks), value);
        }

        [VisibleInListView(false)]
        [Persistent("StockLocationId")]
        [DisplayName("Location")]
        [RuleCompulsorySelectLocation]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            get => GetPropertyValue<StockLocations>(nameof(StockLocation));
            set => SetPropertyValue<StockLocations>(nameof(StockLocation), value);
        }

        // Unlike the other properties, TotalAmount is backed by a private field. Its value is
        // produced by the calculator named in CalculatedValue, and it is read-only in the UI.
        private decimal fTotalAmount;
        [ModelDefault("AllowEdit", "false"), DisplayName("Total Amt")]
        [CalculatedValue(typeof(StockTakeAdjustmentTotalAmountCalculator))]
        public decimal TotalAmount
        {
            get
            {
                return fTotalAmount;
            }
            set
            {
                SetPropertyValue(nameof(TotalAmount), ref fTotalAmount, value);
            }
        }

        [ImmediatePostData, VisibleInListView(false)]
        [Persistent("ProjectId")]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        [ExcelTemplateMember]
        public Project Project
        {
            get => GetPropertyValue<Project>(nameof(Project));
            set => SetPropertyValue<Project>(nameof(Project), value);
        }

        [VisibleInListView(false)]
        [Persistent("CostCentreId")]
        [RuleCompulsorySelectCostCentre]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get => GetPropertyValue<CostCentre>(nameof(CostCentre));
            set => SetPropertyValue<CostCentre>(nameof(CostCentre), value);
        }

        [VisibleInListView(false), NonCloneable, DisplayName("Cancelled")]
        [ExcelTemplateMember]
        public bool IsCancelled
        {
            get => GetPropertyValue<bool>(nameof(IsCancelled));
            set => SetPropertyValue<bool>(nameof(IsCancelled), value);
        }

        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            // The attachment collection is created on first access and then reused for the
            // lifetime of this instance.
            get { if (_Files == null) { _Files = new AttachmentCollection(this); }; return _Files; }
        }
        private XPCollection<AttachmentLink> _Files;

        [CollectionOperationSet(AllowAdd = false, AllowRemove = false), VisibleInListView(false), VisibleInDetailView(false), Aggregated, NonCloneable]
        public XPCollection<DocumentInfo> DocumentInfo
        {
            get
            {
                // Loads DocumentInfo rows whose DocumentId equals this document's Id, created once
                // and cached. OnSaved reloads it.
                if (_DocumentInfo == null) _DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", this.Id), new SortProperty[] { });
                return _DocumentInfo;
            }
        }
        private XPCollection<DocumentInfo> _DocumentInfo;

        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public int PrintCount
        {
            get
            {
                // Takes the PrintCount of the first DocumentInfo row, or 0 when no row exists.
                return DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
            }
        }

        // Detail lines are aggregated, so they are saved and deleted together with the header.
        // Posting, serial numbers and negative-stock checks all read this same collection.
        [Association("StockTakeAdjustmentDetailsReferencesStockTakeAdjustment", typeof(StockTakeAdjustmentDetails)), Aggregated, RuleRequiredField, ExcelTemplateMember]
        public XPCollection<StockTakeAdjustmentDetails> StockTakeAdjustmentDetailsCollection
        {
            get
            {
                return GetCollection<StockTakeAdjustmentDetails>(nameof(StockTakeAdjustmentDetailsCollection));
            }
        }
        #endregion

        #region ISupportStockPosting
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            // The details are copied into an array, which is exposed as
            // IList<IStockTransactionItem> through array covariance. Each detail line becomes one
            // posting item.
            return StockTakeAdjustmentDetailsCollection.ToArray();
        }
        #endregion

        #region ISerialNumberDocBase
        IList<ISerialNumber> ISerialNumberDocBase.SerialNumbers
        {
            get
            {
                if (StockTakeAdjustmentDetailsCollection != null)
                {
                    // Each detail line itself serves as a serial-number entry, so the list has
                    // exactly one element per detail line, in collection order.
                    var srNoList = StockTakeAdjustmentDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return srNoList;
                }
                else return null;
            }
        }
        #endregion

        #region INegativeStockControl
        Guid INegativeStockControl.DocumentId => Id;
        // Cast is evaluated lazily, so each detail line is converted to the control-item interface
        // only when a caller enumerates the sequence.
        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems => StockTakeAdjustmentDetailsCollection.Cast<INegativeStockControlItem>();
        #endregion

        #region INegativeBatchNoControl
        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems => StockTakeAdjustmentDetailsCollection.Cast<INegativeBatchNoItem>();
        #endregion

        #region IReferenceComplex
        string IReferenceComplex.Ref1 => Reference1;
        string IReferenceComplex.Ref2 => Reference2;
        #endregion

        #region IMasterObject
        IList IMasterObject.DetailsCollection => StockTakeAdjustmentDetailsCollection;
        #endregion

        #region INotifyMessage
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
        #endregion

        #region IUniqueKey
        string IUniqueKey.GetCurrentCode()
        {
            return StockTakeAdjustmentCode;
        }

        // Unlike OnSaving, this always replaces the current code with a newly generated one, using
        // the current date and project.
        void IUniqueKey.GetNextCode()
        {
            StockTakeAdjustmentCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, StockTakeAdjustmentDate, Project);
        }

        // These names must match the persisted table, its code column and the code property, so
        // that shared code can look up and replace document codes generically.
        string IUniqueKey.TableName => "StockTakeAdjustment";
        string IUniqueKey.DocCodeColumnName => "StockTakeAdjustmentCode";
        string IUniqueKey.DocCodePropertyName => nameof(StockTakeAdjustmentCode);
        #endregion

        // Exposes the header-level project to code that works through IMasterProject.
        Project IMasterProject.Project
        {
            get
            {
                return Project;
            }
        }

        IList<IDetailProject> IMasterProject.Details { get { return null; } }
    }
}
