/*
 * Persists a stock-transfer document that moves stock from one location, project and cost centre
 * to another, with its lines held in the aggregated StockTransferDetailsCollection. On save, a
 * root object that is not being deleted gets a transfer code if it has none and is then handed to
 * StockPostingHelper.PostDoc. GetStockPosting supplies that posting with a stock-in and a
 * stock-out item per usable line. Deleting reverses this: postings, serial-number records and
 * document info keyed by the document Id are removed. A lazily created DocumentInfo collection
 * supplies print count and audit values and is reloaded after each save once it exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;

using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Helpers;
using PelriNo.ValidationRules;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.SerialNumber;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// The appearance rule paints every item red while IsCancelled is true. The UserDefaultValue
    /// pairs map each From field and its To field to the same setting name: Location, Project or
    /// CostCentre.
    /// </summary>
    [SysaVelModule(ModuleValue.INVENTORY)]
    [SecurityType(typeof(StockTransfers))]
    [NavigationItem("Stocks")]
    [VisibleInReports()]
    [DefaultProperty("TransferCode")]
    [FriendlyKeyProperty("TransferCode")]
    [System.ComponentModel.DisplayName("Stock Transfers")]
    [ImageName("Stocks")]
    [OnlineVideo(typeof(StockTransfers))]
    [DocType("STT")]
    [DefaultClassOptions()]
    [AppearanceAttribute("HighlightCancelledSTRFObject", TargetItems = "*", Criteria = "IsCancelled = True", FontColor = "Red")]

    [UserDefaultValue("StockLocation", "Location")]
    [UserDefaultValue("ToStockLocation", "Location")]
    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("ToProject", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("ToCostCentre", "CostCentre")]
    [ModelDefault("IsCloneable", "True")]
    [CopyAlias("StkDocHeader")]
    public class StockTransfers : XPBaseObject, IStockDocBase, ISerialNumberStockTransfer, ISupportStockPosting,
    IStockBundleMasterObject,IMultiLocation, INegativeStockControl, ISupportDocBase, INegativeBatchNoControl, IUniqueKey,
    IMasterProject, IDefaultStockListView, ISupportStockLastPrices, ISupportUserDefaultSettingStock,
    IDocBase, IBaseObject, IDocDate, IObjectStatus, IReferenceComplex, IReferenceSimple, IUserDefineField, ICancellable,
    IMasterObject, ISerialNumberDocBase, INotifyMessage, ISupportProjectHeader, ISupportNotDiscSubItems, IIsStockType,
    IStockPostingDoc, ISupportUserDefaultSetting
    {
        public StockTransfers(Session session)
            : base(session)
        {
        }
        // XPO calls this only for newly created objects, so a loaded transfer keeps its stored Id
        // and date; a new one gets a fresh Guid and the application's working date.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
            TransferDate = AppData.WorkingDate;
        }

        protected override void OnSaving()
        {
            // Posting and code generation happen only when ObjectSpaceHelper.IsRoot accepts this
            // object and it is not marked deleted; deletion cleanup is handled in OnDeleting
            // instead.
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                // A user-entered code is kept. An empty one is generated from TransferDate and
                // Project, so those values at save time shape the number.
                if (string.IsNullOrEmpty(TransferCode)) TransferCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, TransferDate, Project);
                // Runs before base.OnSaving, so postings are built inside the same save as the
                // header and lines.
                Helpers.StockPostingHelper.PostDoc(Session, this);
            }
            base.OnSaving();
        }

        protected override void OnSaved()
        {
            // Reloads only a collection that was already created, so audit and print values read
            // after a save reflect the stored records.
            if (_DocumentInfo != null) _DocumentInfo.Reload();
            base.OnSaved();
        }

        protected override void OnDeleting()
        {
            // Removes every posting made for this document Id before the object itself is deleted.
            Helpers.StockPostingHelper.CleanUpByDocId(Session, Id);
            if (Id != Guid.Empty)
            {
                // Serial-number in and out records are found by DocId and deleted in the same
                // session as the document.
                XPCollection<StockInSerialNo> xpStockInSerialNos = new XPCollection<StockInSerialNo>(Session, new BinaryOperator("DocId", this.Id));
                Session.Delete(xpStockInSerialNos);

                XPCollection<StockOutSerialNo> xpStockOutSerialNos = new XPCollection<StockOutSerialNo>(Session, new BinaryOperator("DocId", this.Id));
                Session.Delete(xpStockOutSerialNos);

                // Reading DocumentInfo here creates the Id-filtered collection if it was not
                // loaded yet, so its records are deleted as well.
                Session.Delete(DocumentInfo);
            }
            base.OnDeleting();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Captures the date a saved transfer had before its first date change since loading;
            // DateTime.MinValue marks "not captured yet". Example: a stored date A is changed to
            // B, then to C; the first change sets DefaultTransactionDate to A and the second
            // leaves it at A. New objects never capture a value.
            if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "TransferDate") DefaultTransactionDate = (DateTime)oldValue;
        }

        string IDocBase.DocCode
        {
            get { return TransferCode; }
        }

        DateTime IDocDate.DocDate
        {
            get { return TransferDate; }
            set { TransferDate = value; }
        }

        // Returns two items per posted line, To (stock-in) first and then From (stock-out), both
        // wrapping the same detail. Example: three lines, one with no stock, give four items.
        public IList<IStockTransactionItem> GetStockPosting()
        {
            List<IStockTransactionItem> items = new List<IStockTransactionItem>();
            foreach (StockTransferDetails detail in StockTransferDetailsCollection)
            {
                // Lines without a stock or with zero quantity produce no postings; negative
                // quantities are still posted.
                if (detail.Stock == null || detail.Qty == 0) continue;
                items.Add(new StockTransferToItem(detail));
                items.Add(new StockTransferFromItem(detail));
            }
            return items;
        }

        public virtual string GetObjectStatus()
        {
            // Returns the display text for Cancelled when IsCancelled is set, otherwise an empty
            // string.
            return IsCancelled ? CaptionHelper.GetDisplayText(ObjectStatus.Cancelled) : string.Empty;
        }

        public TableType[] TableTypes()
        {
            // Names the header and detail tables this document spans.
            return new TableType[] { TableType.StockTransfers, TableType.StockTransferDetails };
        }

        [NonPersistent]
        [Browsable(false)]
        public bool IsNew
        {
            // True until the session has saved the object; OnChanged relies on it to ignore date
            // edits on unsaved documents.
            get { return Session.IsNewObject(this); }
        }

        private Guid fId;

        // Not stored. It stays MinValue until OnChanged records a previous TransferDate, and only
        // this class can set it.
        [Browsable(false)]
        [NonPersistent]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        // Primary key. It is also the DocId or DocumentId that posting cleanup, serial-number
        // records and DocumentInfo filter on.
        [Key(true)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<Guid>("Id", ref fId, value);
            }
        }
        private string fTransferCode;
        // Uniqueness is enforced both by the validation rule and by a unique database index.
        // NonCloneable leaves a copy without a code, so OnSaving generates one.
        [RuleUniqueValue(CustomMessageTemplate = "Stock Transfer '{TransferCode}' already exists.")]
        [Size(30)]
        [AutoDocCode(DateField = "TransferDate", ProjectField = "Project", CostCentreField = "CostCentre",TableName = "StockTransfers"),

         EditorAlias("SysaVelAutoCodeEditor"), NonCloneable]
        [Indexed(Unique = true, Name = "UQ_StockTransfers_TransferCode")]
        [DisplayName("Transfer #")]
        [ImmediatePostData]
        [ExcelTemplateMember()]
        public string TransferCode
        {
            get
            {
                return fTransferCode;
            }
            set
            {
                SetPropertyValue<string>("TransferCode", ref fTransferCode, value);
            }
        }

        private DateTime fTransferDate;
        // The required, posting-period and cutoff rules all check this date. It also feeds code
        // generation and DefaultTransactionDate.
        [RuleRequiredField]
        [RulePostingPeriod]
        [RuleCutoffDate]
        [DisplayName("Date")]
        [NonCloneable]
        [ExcelTemplateMember()]
        public DateTime TransferDate
        {
            get
            {
                return fTransferDate;
            }
            set
            {
                SetPropertyValue<DateTime>("TransferDate", ref fTransferDate, value);
            }
        }

        private string fDescription;
        [Size(250),
        ModelDefault("Width", "400")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember()]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue<string>("Description", ref fDescription, value);
            }
        }

        private string fReferenceNo;
        [Size(255)]
        [DisplayName("Ref #")]
        [ExcelTemplateMember()]
        public string ReferenceNo
        {
            get
            {
                return fReferenceNo;
            }
            set
            {
                SetPropertyValue<string>("ReferenceNo", ref fReferenceNo, value);
            }
        }

        private string fTitle;
        [Size(255),
        DisplayName("Title 1")]
        [VisibleInListView(false)]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember()]
        public string Title
        {
            get
            {
                return fTitle;
            }
            set
            {
                SetPropertyValue<string>("Title", ref fTitle, value);
            }
        }
        [VisibleInListView(false)]
        [Size(255),
        DisplayName("Title 2")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember()]
        public string Title2
        {
            get => GetPropertyValue<string>(nameof(Title2));
            set => SetPropertyValue<string>(nameof(Title2), value);
        }

        private string fReference1;
        [Size(255),
        VisibleInListView(false)]
        [DisplayName("Ref 1")]
        [ExcelTemplateMember()]
        public string Reference1
        {
            get
            {
                return fReference1;
            }
            set
            {
                SetPropertyValue<string>("Reference1", ref fReference1, value);
            }
        }

        private string fReference2;
        [Size(255),
        VisibleInListView(false)]
        [DisplayName("Ref 2")]
        [ExcelTemplateMember()]
        public string Reference2
        {
            get
            {
                return fReference2;
            }
            set
            {
                SetPropertyValue<string>("Reference2", ref fReference2, value);
            }
        }

        private string fRemarks;
        [Size(150),
        VisibleInListView(false)]
        [ExcelTemplateMember()]
        public string Remarks
        {
            get
            {
                return fRemarks;
            }
            set
            {
                SetPropertyValue<string>("Remarks", ref fRemarks, value);
            }
        }

        // Source location, read and written by StockTransferFromItem for every line.
        private StockLocations fStockLocation;
        [Persistent("StockLocationId"),
        VisibleInListView(false)]
        [DisplayName("From Location")]
        [RuleCompulsorySelectLocation]
        [ExcelTemplateMember()]
        public StockLocations StockLocation
        {
            get
            {
                return fStockLocation;
            }
            set
            {
                SetPropertyValue<StockLocations>("StockLocation", ref fStockLocation, value);
            }
        }

        // Destination location, read and written by StockTransferToItem for every line.
        private StockLocations fToStockLocation;
        [Persistent("ToStockLocationId"),
        VisibleInListView(false)]
        [DisplayName("To Location")]
        [RuleCompulsorySelectLocation]
        [ExcelTemplateMember()]
        public StockLocations ToStockLocation
        {
            get
            {
                return fToStockLocation;
            }
            set
            {
                SetPropertyValue<StockLocations>("ToStockLocation", ref fToStockLocation, value);
            }
        }

        private Project fProject;
        // Only active projects are offered. Besides the From item, this project also feeds
        // transfer-code generation in OnSaving and GetNextCode.
        [Persistent("ProjectId"),
        RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        [ExcelTemplateMember()]
        public Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                SetPropertyValue<Project>("Project", ref fProject, value);
            }
        }

        private Project fToProject;
        [Persistent("ToProjectId"),
        RuleCompulsorySelectProject]
        [VisibleInListView(false)]
        [ExcelTemplateMember()]
        public Project ToProject
        {
            get
            {
                return fToProject;
            }
            set
            {
                SetPropertyValue<Project>("ToProject", ref fToProject, value);
            }
        }

        private CostCentre fCostCentre;
        [Persistent("CostCentreId"),
        RuleCompulsorySelectCostCentre,
        VisibleInListView(false),
        ExcelTemplateMember(),
        DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get
            {
                return fCostCentre;
            }
            set
            {
                SetPropertyValue<CostCentre>("CostCentre", ref fCostCentre, value);
            }
        }

        private CostCentre fToCostCentre;
        [Persistent("ToCostCentreId"),
        RuleCompulsorySelectCostCentre,
        VisibleInListView(false)]
        [ExcelTemplateMember()]
        public CostCentre ToCostCentre
        {
            get
            {
                return fToCostCentre;
            }
            set
            {
                SetPropertyValue<CostCentre>("ToCostCentre", ref fToCostCentre, value);
            }
        }

        private decimal fTotalAmount;
        // Stored, but its value comes from StockTotalAmountCalculator through CalculatedValue, and
        // the UI does not allow editing it.
        [CalculatedValue(typeof(StockTotalAmountCalculator)), DisplayName("Total Amt")]
        [ModelDefault("AllowEdit", "false")]
        public decimal TotalAmount
        {
            get
            {
                return fTotalAmount;
            }
            set
            {
                SetPropertyValue<decimal>("TotalAmount", ref fTotalAmount, value);
            }
        }

        private bool fIsCancelled;
        [DisplayName("Cancelled")]
        [VisibleInListView(false)]
        [NonCloneable]
        [ExcelTemplateMember()]
        public bool IsCancelled
        {
            get
            {
                return fIsCancelled;
            }
            set
            {
                SetPropertyValue<bool>("IsCancelled", ref fIsCancelled, value);
            }
        }

        private XPCollection<AttachmentLink> _Files;
        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                // Created on first access as an AttachmentCollection bound to this document.
                if (_Files == null)
                {
                    _Files = new AttachmentCollection(this);
                }
                return _Files;
            }
        }

        [Aggregated, NonCloneable]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [CollectionOperationSet(AllowRemove = false, AllowAdd = false)]
        public XPCollection<DocumentInfo> DocumentInfo
        {
            get
            {
                // The filter captures the Id at first access. OnSaved reloads the collection and
                // OnDeleting deletes its records.
                if (_DocumentInfo == null) _DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id));
                return _DocumentInfo;
            }
        }
        XPCollection<DocumentInfo> _DocumentInfo;

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        public int PrintCount => this.DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();

        // Aggregated, so lines belong to this header. RuleRequiredField makes validation demand
        // that the collection is not empty.
        [Association("StockTransferDetailsReferencesStockTransfers", typeof(StockTransferDetails)),
        RuleRequiredField]
        [ExcelTemplateMember()]
        [Aggregated]
        public XPCollection<StockTransferDetails> StockTransferDetailsCollection
        {
            get
            {
                return GetCollection<StockTransferDetails>("StockTransferDetailsCollection");
            }
        }

        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                // Builds a new list of the lines viewed as ISerialNumber; adding to or removing
                // from it does not change the detail collection.
                if (StockTransferDetailsCollection != null)
                {
                    List<StockTransferDetails> xpc = StockTransferDetailsCollection.
                        Select(o => o).ToList();
                    return xpc.ToList<ISerialNumber>();
                }
                else return null;
            }
        }

        //Control Negative Stock by Voucher
        Guid INegativeStockControl.DocumentId
        {
            get { return Id; }
        }

        string IReferenceComplex.Ref1
        {
            get { return this.fReference1; }
        }

        string IReferenceComplex.Ref2
        {
            get { return this.fReference2; }
        }

        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems
        {
            // The lines themselves serve as the negative-stock items for per-document control.
            get { return this.StockTransferDetailsCollection; }
        }

        //Control Negative BatchNo by Voucher
        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems
        {
            get { return this.StockTransferDetailsCollection; }
        }

        IList IMasterObject.DetailsCollection
        {
            get
            {
                return StockTransferDetailsCollection;
            }
        }

        // Not stored; shown as a red bold label to pass notification text to the user.
        [NonPersistent,
        VisibleInDetailView(false),
        VisibleInListView(false),
        EditorAlias("SysaVelLabelPropertyEditor"),
        Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold)]
        public string Message { get; set; }

        string IUniqueKey.GetCurrentCode()
        {
            return TransferCode;
        }

        void IUniqueKey.GetNextCode()
        {
            // Unlike OnSaving, this always replaces the current code with a newly generated one.
            TransferCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, TransferDate, Project);
        }

        // Table, column and property names used by the unique-code handling to locate
        // TransferCode.
        string IUniqueKey.TableName => "StockTransfers";

        string IUniqueKey.DocCodeColumnName => "TransferCode";

        string IUniqueKey.DocCodePropertyName => "TransferCode";

        Project IMasterProject.Project
        {
            get { return Project; }
        }

        IList<IDetailProject> IMasterProject.Details
        {
            get
            {
                return null;
            }
        }

        // Audit values come from the first DocumentInfo record. With no record, the user names are
        // null, and the dates are null rather than DateTime.MinValue because they are cast to
        // DateTime? before FirstOrDefault.
        public String FirstCreatedUser { get => this.DocumentInfo.Select(o => o.FirstCreatedUser).FirstOrDefault()?.UserName; }
        public DateTime? FirstCreatedDate { get => this.DocumentInfo.Select(o => (DateTime?)o.FirstCreatedDate).FirstOrDefault(); }
        public String LastModifiedUser { get => this.DocumentInfo.Select(o => o.LastModifiedUser).FirstOrDefault()?.UserName; }
        public DateTime? LastModifiedDate { get => this.DocumentInfo.Select(o => (DateTime?)o.LastModifiedDate).FirstOrDefault(); }
        public Int32 DocInfoPrintCount { get => this.DocumentInfo.Select(o => o.PrintCount).FirstOrDefault(); }
    }
}
