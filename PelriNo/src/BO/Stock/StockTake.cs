/*
 * Represents a stock take document as an XPO persistent header whose lines live in
 * StockTakeDetailsCollection. The lines are exposed through several interfaces: to stock posting
 * as transaction items, to serial-number handling as serial numbers, and to generic master/detail
 * code as a plain list. The header's Id is fixed when the object is constructed. That Id is the
 * key for related rows: DocumentInfo filters on DocumentId, and deletion removes StockInSerialNo
 * rows by DocId. A blank StockTakeCode is filled in during OnSaving from the date and project.
 * Edits to StockLocation are pushed down to every detail line while the user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.SerialNumber;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// The two Appearance rules show cancelled documents in red, and make every item read-only and
    /// gray once IsTransferred is set.
    /// </summary>
    [SysaVelModuleV2(ModuleValue2.Stock)]
    [SecurityType(typeof(StockTake))]
    [NavigationItem("Stocks")]
    [VisibleInReports]
    [FriendlyKeyProperty("StockTakeCode")]
    [System.ComponentModel.DisplayName("Stock Take")]
    [ImageName("Stocks")]
    [DefaultProperty("StockTakeCode")]
    [DocType("StockTake")]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable","True")]
    [UserDefaultValue("StockLocation","Location")]
    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [Appearance("HighlightCancelledStockTakeObject", Criteria = "IsCancelled = True", FontColor = "Red", TargetItems = "*")]
    [Appearance("StockTake_IsTransfered", Criteria = "IsTransferred = True", Enabled = false, FontColor = "Gray", TargetItems = "*")]
    public class StockTake : XPBaseObject, IMasterObject, IMasterProject, IReferenceComplex, IUniqueKey, ISupportDocBase, ISupportStockPosting, IStockDocBase, ISerialNumberDoc, ISerialNumberDocStockInOut, ISupportProjectHeader, IIsStockType, ISupportStockLastPrices, ISupportUserDefaultSettingStock
    {
        public StockTake(Session session) : base(session) { }
        /// <summary>
        /// Runs only for newly created objects, not ones loaded from the database. The Id is set
        /// here so that lookups keyed by Id work before the first commit.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
            StockTakeDate = AppData.WorkingDate;
        }
        /// <summary>
        /// Holds StockTakeDate as it was before the first date edit on an already saved document.
        /// It stays MinValue for new documents. For example, a document loaded with 1 March, then
        /// changed to 5 March and then 7 March, keeps 1 March here.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        /// <summary>
        /// True until the session commits the object; OnChanged uses it so a new document never
        /// records DefaultTransactionDate.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public bool IsNew
        {
            get { return Session.IsNewObject(this); }
        }
        /// <summary>
        /// Primary key, also assigned in AfterConstruction. DocumentInfo and serial-number rows
        /// link to the document through this value.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>("Id"); }
            set { SetPropertyValue<Guid>("Id", value); }
        }
        /// <summary>
        /// Unique through both the index and the validation rule. It may be left blank, because
        /// OnSaving generates it. NonCloneable, so a cloned document gets its own code.
        /// </summary>
        [Size(30)]
        [Indexed(Name = "UQ_StockTake_StockTakeCode", Unique = true)]
        [RuleUniqueValue(CustomMessageTemplate = "Stock Take '{StockTakeCode}' already exists.")]
        [AutoDocCode(DateField = "StockTakeDate", ProjectField = "Project", TableName = "StockTake")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable]
        [DisplayName("Stock Take #")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public string StockTakeCode
        {
            get { return GetPropertyValue<string>("StockTakeCode"); }
            set { SetPropertyValue<string>("StockTakeCode", value); }
        }
        /// <summary>
        /// Validated against the posting period and cutoff date rules. The date also feeds code
        /// generation.
        /// </summary>
        [RuleRequiredField]
        [RulePostingPeriod]
        [RuleCutoffDate]
        [NonCloneable]
        [DisplayName("Date")]
        [ExcelTemplateMember]
        public DateTime StockTakeDate
        {
            get { return GetPropertyValue<DateTime>("StockTakeDate"); }
            set { SetPropertyValue<DateTime>("StockTakeDate", value); }
        }
        [Size(250)]
        [ModelDefault("Width", "400")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue<string>("Description", value); }
        }
        [Size(255)]
        [DisplayName("Ref #")]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get { return GetPropertyValue<string>("ReferenceNo"); }
            set { SetPropertyValue<string>("ReferenceNo", value); }
        }
        [VisibleInListView(false)]
        [Size(255)]
        [DisplayName("Title 1")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue<string>("Title", value); }
        }
        [VisibleInListView(false)]
        [Size(255)]
        [DisplayName("Title 2")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title2
        {
            get { return GetPropertyValue<string>("Title2"); }
            set { SetPropertyValue<string>("Title2", value); }
        }
        [VisibleInListView(false)]
        [Size(255)]
        [DisplayName("Ref 1")]
        [ExcelTemplateMember]
        public string Reference1
        {
            get { return GetPropertyValue<string>("Reference1"); }
            set { SetPropertyValue<string>("Reference1", value); }
        }
        [VisibleInListView(false)]
        [Size(255)]
        [DisplayName("Ref 2")]
        [ExcelTemplateMember]
        public string Reference2
        {
            get { return GetPropertyValue<string>("Reference2"); }
            set { SetPropertyValue<string>("Reference2", value); }
        }
        [VisibleInListView(false)]
        [Size(150)]
        [ExcelTemplateMember]
        public string Remarks
        {
            get { return GetPropertyValue<string>("Remarks"); }
            set { SetPropertyValue<string>("Remarks", value); }
        }
        /// <summary>
        /// Any change here is copied onto every existing detail line by OnChanged.
        /// </summary>
        [VisibleInListView(false)]
        [Persistent("StockLocationId")]
        [DisplayName("Location")]
        [RuleCompulsorySelectLocation]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            get { return GetPropertyValue<StockLocations>("StockLocation"); }
            set { SetPropertyValue<StockLocations>("StockLocation", value); }
        }
        /// <summary>
        /// Passed into code generation together with the date, so the project can affect which code
        /// is issued.
        /// </summary>
        [ImmediatePostData]
        [VisibleInListView(false)]
        [Persistent("ProjectId")]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        [ExcelTemplateMember]
        public Project Project
        {
            get { return GetPropertyValue<Project>("Project"); }
            set { SetPropertyValue<Project>("Project", value); }
        }
        [VisibleInListView(false)]
        [Persistent("CostCentreId")]
        [RuleCompulsorySelectCostCentre]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return GetPropertyValue<CostCentre>("CostCentre"); }
            set { SetPropertyValue<CostCentre>("CostCentre", value); }
        }
        /// <summary>
        /// Drives the red appearance rule and the Cancelled part of GetObjectStatus.
        /// </summary>
        [VisibleInListView(false)]
        [NonCloneable]
        [ExcelTemplateMember]
        [DisplayName("Cancelled")]
        public bool IsCancelled
        {
            get
            {
                return GetPropertyValue<bool>("IsCancelled");
            }
            set
            {
                SetPropertyValue<bool>("IsCancelled", value);
            }
        }
        /// <summary>
        /// Not editable or shown in the UI. Once true, the appearance rule disables all items.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [NonCloneable]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool IsTransferred
        {
            get { return GetPropertyValue<bool>("IsTransferred"); }
            set { SetPropertyValue<bool>("IsTransferred", value); }
        }
        /// <summary>
        /// Created on first access and then reused for the life of this instance.
        /// </summary>
        private XPCollection<AttachmentLink> _Files;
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
        /// <summary>
        /// Read-only from the UI. The collection is built on first access with a DocumentId = Id
        /// filter, and refreshed after each save.
        /// </summary>
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Aggregated]
        [NonCloneable]
        public XPCollection<DocumentInfo> DocumentInfo
        {
            get
            {
                if (_DocumentInfo == null) _DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id));
                return _DocumentInfo;
            }
        }
        private XPCollection<DocumentInfo> _DocumentInfo;
        protected override void OnSaving()
        {
            // Generates a code only for documents that are not being deleted and still have no
            // code. It runs before base.OnSaving so the generated value is part of the save.
            if (!IsDeleted && string.IsNullOrEmpty(StockTakeCode)) StockTakeCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, StockTakeDate, Project);
            base.OnSaving();
        }
        protected override void OnSaved()
        {
            // Reloads only if the collection was already created, so it reflects rows written
            // during the save.
            if (_DocumentInfo != null) _DocumentInfo.Reload();
            base.OnSaved();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Skipped while loading or saving, so that populating properties from the database
            // neither rewrites detail locations nor records a previous date.
            if (!IsLoading && !IsSaving)
            {
                if (propertyName == "StockLocation")
                {
                    // Lines added after this point do not pick up the location from this loop.
                    foreach (StockTakeDetails o in StockTakeDetailsCollection)
                    {
                        o.Location = StockLocation;
                    }
                }
                // Captures the old date only on the first date change of a saved document; later
                // changes leave it untouched.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "StockTakeDate") DefaultTransactionDate = (DateTime)oldValue;
            }
        }
        protected override void OnDeleting()
        {
            // Guarded so that an empty Id never matches unrelated serial-number rows. The serial
            // rows are deleted before the base deletion runs.
            if (Id != Guid.Empty)
            {
                XPCollection<StockInSerialNo> coll = new XPCollection<StockInSerialNo>(Session, new BinaryOperator("DocId", Id));
                Session.Delete(coll);
            }
            base.OnDeleting();
        }
        #region IDocBase Members
        string IDocBase.DocCode { get { return StockTakeCode; } }
        #endregion
        #region IDocDate Members
        DateTime IDocDate.DocDate { get { return StockTakeDate; } set { StockTakeDate = value; } }
        #endregion
        #region IObjectStatus Members
        public virtual string GetObjectStatus()
        {
            // Builds a comma-separated status. Cancelled alone gives "Cancelled", both flags give
            // "Cancelled, Transferred", and neither gives an empty string.
            string retVal = IsCancelled ? CaptionHelper.GetDisplayText(ObjectStatus.Cancelled) : string.Empty;
            if (IsTransferred)
                retVal += (retVal == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Transferred);
            return retVal;
        }
        #endregion
        #region ISupportDocBase Members
        /// <summary>
        /// Lists the header table first, then the detail table.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.StockTake, TableType.StockTakeDetails };
        }
        #endregion
        #region IStockDocBase Members

        /// <summary>
        /// Returns an array snapshot of the current detail lines. Later changes to the collection
        /// are not reflected in it.
        /// </summary>
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return StockTakeDetailsCollection.ToArray();
        }
        #endregion
        #region IReferenceComplex Members
        string IReferenceComplex.Ref1
        {
            get { return Reference1; }
        }
        string IReferenceComplex.Ref2
        {
            get { return Reference2; }
        }
        #endregion
        #region ISerialNumberDocBase Members
        /// <summary>
        /// Returns a new list over the same detail objects, each viewed as an ISerialNumber. It
        /// returns null only if the collection itself is null.
        /// </summary>
        IList<ISerialNumber> ISerialNumberDocBase.SerialNumbers
        {
            get
            {
                if (StockTakeDetailsCollection != null)
                {
                    List<ISerialNumber> retVal = StockTakeDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return retVal;
                }
                else return null;
            }
        }
        #endregion
        #region IMasterObject Members

        /// <summary>
        /// Aggregated, so the detail lines are saved and deleted with the header. The
        /// required-field rule rejects a document with no lines.
        /// </summary>
        [Association("StockTakeDetailsReferencesStockTake", typeof(StockTakeDetails))]
        [Aggregated]
        [RuleRequiredField]
        [ExcelTemplateMember]
        public XPCollection<StockTakeDetails> StockTakeDetailsCollection
        {
            get
            {
                return GetCollection<StockTakeDetails>("StockTakeDetailsCollection");
            }
        }

        /// <summary>
        /// The same collection, exposed untyped for generic master/detail handling.
        /// </summary>
        System.Collections.IList IMasterObject.DetailsCollection
        {
            get { return StockTakeDetailsCollection; }
        }
        #endregion

        #region WebNotifyMessage
        /// <summary>
        /// Not persisted and hidden in both views; when shown, it appears as a bold red label.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
        #endregion

        #region Implementation of IUniqueKey

        /// <inheritdoc />
        string IUniqueKey.GetCurrentCode()
        {
            return StockTakeCode;
        }

        /// <inheritdoc />
        void IUniqueKey.GetNextCode()
        {
            // Unlike OnSaving, this overwrites any existing code with the next generated one.
            StockTakeCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, StockTakeDate, Project);
        }

        /// <summary>
        /// Matches the TableName given to AutoDocCode on StockTakeCode.
        /// </summary>
        string IUniqueKey.TableName => nameof(StockTake);

        /// <inheritdoc />
        string IUniqueKey.DocCodeColumnName => nameof(StockTakeCode);

        /// <inheritdoc />
        string IUniqueKey.DocCodePropertyName => nameof(StockTakeCode);
        #endregion

        #region Implementation of IMasterProject

        /// <inheritdoc />
        Project IMasterProject.Project => Project;

        /// <summary>
        /// Returns null rather than the detail lines, so callers of this interface get no per-line
        /// project details.
        /// </summary>
        IList<IDetailProject> IMasterProject.Details => null;

        #endregion
    }
}
