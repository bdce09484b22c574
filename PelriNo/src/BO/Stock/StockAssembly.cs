/*
 * Models a stock assembly document whose header carries the assembled stock, quantity, location,
 * cost, batch and serial data. Its detail rows are usually filled from a BOM through LoadBOM. When
 * a root object is saved, it receives a generated code if it has none and is then posted through
 * StockPostingHelper. GetStockPosting hands over the detail rows followed by the header, which
 * posts as stock-in. Deleting removes the postings, the serial number records and the DocumentInfo
 * rows linked by Id. Many explicit interface members map the header onto posting, batch, serial,
 * negative-stock and unique-code contracts.
 */
namespace PelriNo.BO.Stock {
    using PelriNo.Sys;
    using PelriNo.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.Xpo;
    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.ExpressApp.ConditionalAppearance;


    [DefaultClassOptions]
    [NavigationItem("Stocks"), System.ComponentModel.DefaultProperty("AssemblyCode"), ImageName("Stocks"), VisibleInReports, System.ComponentModel.DisplayName("Stock Assembly"), ModelDefault("IsCloneable", "True")]
    [FriendlyKeyProperty(@"AssemblyCode")]
    [DevExpress.Persistent.Validation.RuleCriteria("StockAssembly_NotAllowedNegativeQty", DevExpress.Persistent.Validation.DefaultContexts.Save, "Qty >= 0", CustomMessageTemplate = "Negative Qty is not allow.")]
    [PelriNo.Sys.Security.SecurityType(typeof(PelriNo.BO.Stock.StockAssembly))]
    [Attributes.DocType("SAM")]
    [SysaVelModule(ModuleValue.Stock)]
    public class StockAssembly : PelriNo.BO.Stock.BOMDocBase, IStockDocBase, IDocBase, IBaseObject, IDocDate, ISupportStockPosting, IStockTransactionItem, IMultiLocation, IStockItemBase, IDetailBase, IStockItemDescription, IStockDetailWithUOM, PelriNo.Common.IUserDefineField, ICancellable, PelriNo.Common.ISerialNumberDoc, PelriNo.Common.ISerialNumberDocBase, PelriNo.Common.ISerialNumberDocStockOut, PelriNo.Interfaces.INegativeStockControl, PelriNo.Interfaces.INegativeStockControlItem, ISupportDocBase, PelriNo.Interfaces.IStockReorderLevelControl, PelriNo.Interfaces.INegativeBatchNoControl, PelriNo.Interfaces.IMasterObject, PelriNo.Interfaces.IBatchNoIn, PelriNo.Interfaces.IBatchNo, PelriNo.Interfaces.IUniqueKey, PelriNo.Common.ISerialNumber, PelriNo.Common.ISerialNumberStockIn, PelriNo.Interfaces.ISupportProjectHeader, PelriNo.Interfaces.IMasterProject, PelriNo.Interfaces.ISupportInventoryTransferByDoc, PelriNo.Common.ITransferFromInfo, PelriNo.Interfaces.IMasterLocation, PelriNo.Interfaces.IIsStockType, PelriNo.Interfaces.ISupportStockLastPrices, PelriNo.BO.Stock.IStockPostingDoc, PelriNo.Interfaces.ISupportUserDefaultSettingStock, PelriNo.Interfaces.ISupportUserDefaultSetting, IReferenceSimple, PelriNo.Interfaces.INegativeBatchNoItem {
        // Only binds the session; first-time defaults belong in AfterConstruction, because XPO
        // also runs this constructor when it loads existing rows.
        public StockAssembly(Session session)
            : base(session) {
        }
        // Holds the AssemblyDate an existing document had before its first date edit in this
        // object's lifetime; DateTime.MinValue means nothing has been captured yet. It is only set
        // from OnChanged.
        [System.ComponentModel.Browsable(false)]
        [NonPersistent]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        // Code generation and posting run only when the helper reports this object as root and it
        // is not being deleted, and both finish before base.OnSaving continues the save.
        protected override void OnSaving() {
            if (PelriNo.Helpers.ObjectSpaceHelper.IsRoot(this)) {
                if (!Session.IsObjectMarkedDeleted(this)) {
                    // A blank code is replaced by the next code for this class, date and project,
                    // so the user may leave the field empty.
                    if (string.IsNullOrEmpty(this.AssemblyCode))
                        this.AssemblyCode = PelriNo.Helpers.AutoCodeGenerator.GenerateNextDocCode(Session, this.ClassInfo, this.AssemblyDate, this.Project);

                    // Posting uses this object's session, so the posting rows are committed in the
                    // same save as the document.
                    Helpers.StockPostingHelper.PostDoc(Session, this);
                }
            }

            base.OnSaving();
        }

        // Cache shared by the DocumentInfo getter and OnSaved; it stays null until something reads
        // DocumentInfo.
        XPCollection<DocumentInfo> _DocumentInfo;
        // Reloads DocumentInfo only if it was already read, so PrintCount and the audit properties
        // show rows written during the save instead of stale ones.
        protected override void OnSaved() {
            if (_DocumentInfo != null)
                _DocumentInfo.Reload();

            base.OnSaved();
        }
        protected override void OnDeleting() {
            // Postings are removed by document Id before the Id check below, so this call runs
            // even when Id is empty.
            Helpers.StockPostingHelper.CleanUpByDocId(Session, this.Id);

            // clean up delayed serial number
            if (this.Id != Guid.Empty) {
                // Serial records are linked only by DocId, not by association, so they must be
                // found and deleted explicitly.
                var OutSNList = new XPCollection<BO.SerialNumber.StockOutSerialNo>(Session, new BinaryOperator("DocId", this.Id));
                Session.Delete(OutSNList);

                var InSNList = new XPCollection<BO.SerialNumber.StockInSerialNo>(Session, new BinaryOperator("DocId", this.Id));
                Session.Delete(InSNList);

                // This deletes through the DocumentInfo property, so the collection is created
                // if it was not read yet.
                Session.Delete(this.DocumentInfo);
            }


            base.OnDeleting();
        }

        // Base handling runs first, then the date capture and the cost updates below.
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);

            // New objects never capture a date. For a loaded document changed from date A to B and
            // then to C, only A is stored, because later edits find the value already set.
            if (!IsNew && DefaultTransactionDate == DateTime.MinValue) {
                if (propertyName == nameof(AssemblyDate))
                    DefaultTransactionDate = (DateTime)oldValue;
            }

            // TotalCost has no setter here; toggling the flag changes what GetTotalCost returns,
            // so the UI is notified by hand.
            if (propertyName == nameof(UseStandardUnitCost))
                RaisePropertyChangedEvent(nameof(TotalCost));
            else if (propertyName == nameof(Stock)) {
                // Choosing a stock loads its cost from price history; if no price is found,
                // StandardUnitCost keeps its previous value. Clearing the stock resets the cost to
                // 0.
                if (this.Stock != null) {
                    var price = PelriNo.BO.Inventory.StockEntriesPriceHistory.GetStockCost(Session, this, this);
                    if (price != null)
                        StandardUnitCost = price.Price;
                }
                else
                    StandardUnitCost = 0;
            }
        }


        // Unique-indexed and non-cloneable, so a cloned document saves with an empty code and
        // OnSaving then generates a new one.
        string fAssemblyCode;
        [
        Size(30),
        DisplayName("Assembly #"),
        PelriNo.Common.AutoDocCode(TableName = nameof(PelriNo.BO.Stock.StockAssembly), DateField = nameof(AssemblyDate), ProjectField = nameof(Project)),
        Indexed(Name = "UQ_StockAssembly_AssemblyCode", Unique = true),
        NonCloneable,
        RuleUniqueValue(CustomMessageTemplate = @"Stock Assembly '{AssemblyCode}' already exists."),
        ImmediatePostData,
        EditorAlias("SysaVelAutoCodeEditor"),
        Attributes.ExcelTemplateMember
        ]
        public string AssemblyCode {
            get { return fAssemblyCode; }
            set { SetPropertyValue("AssemblyCode", ref fAssemblyCode, value); }
        }

        // Defaults to AppData.WorkingDate in AfterConstruction and feeds the code generator
        // together with Project.
        DateTime fAssemblyDate;
        [
        DisplayName("Date"),
        RuleRequiredField("Required_StockAssembly.AssemblyDate", "Save"),
        PelriNo.ValidationRules.RulePostingPeriod,
        PelriNo.ValidationRules.RuleCutoffDate,
        NonCloneable,
        Attributes.ExcelTemplateMember
        ]
        public DateTime AssemblyDate {
            get { return fAssemblyDate; }
            set { SetPropertyValue("AssemblyDate", ref fAssemblyDate, value); }
        }

        XPCollection<PelriNo.BO.Maint.AttachmentLink> _Files;
        [Aggregated]
        public XPCollection<PelriNo.BO.Maint.AttachmentLink> Files {
            get {
                // Created lazily on first access and kept for the object's lifetime.
                if (_Files == null) {
                    _Files = new PelriNo.BO.Maint.AttachmentCollection(this);
                }
                return _Files;
            }
        }

        #region TransactionItem
        // Aggregated, so detail rows belong to the assembly and are deleted with it.
        [Association(@"StockAssembly_StockAssemblyDetails"), Aggregated, Attributes.ExcelTemplateMember]
        public XPCollection<StockAssemblyDetail> StockAssemblyDetails {
            get { return GetCollection<StockAssemblyDetail>(nameof(StockAssemblyDetails)); }
        }
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "Stock Assembly Details cannot be empty.", ResultType = DevExpress.Persistent.Validation.ValidationResultType.Error), NonPersistent, System.ComponentModel.Browsable(false)]
        public bool IsDetailNotEmpty {
            get {
                // Only rows with a Stock count; a document with nothing but blank rows fails the
                // save rule above.
                return StockAssemblyDetails.Where(o => o.Stock != null).Count() > 0;
            }
        }
        #endregion

        #region DocBase
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false), VisibleInDetailView(false), VisibleInListView(false), Aggregated, NonCloneable]
        public XPCollection<DocumentInfo> DocumentInfo {
            // DocumentInfo is not an association; rows are found by DocumentId equal to this Id
            // and cached in _DocumentInfo.
            get {
                if (_DocumentInfo == null)
                    _DocumentInfo = new XPCollection<DocumentInfo>(Session,
                        new BinaryOperator("DocumentId", this.Id));
                return _DocumentInfo;
            }
        }
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public int PrintCount {
            get {
                // Reads the first DocumentInfo row and gives 0 when there is none.
                return this.DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
            }
        }
        #endregion
        #region SysaVelCloudDataFlow
        [DisplayName("Transfer From"), EditorAlias("TransferFromInfoPropertyEditor"), ModelDefault("AllowEdit", "False"), NonCloneable, VisibleInListView(false), Size(3000)]
        public string TransferFromInfo {
            get { return GetPropertyValue<string>(@"TransferFromInfo"); }
            set { SetPropertyValue<string>(@"TransferFromInfo", value); }
        }
        #endregion

        IList<PelriNo.Interfaces.IInventoryTransferTo> PelriNo.Interfaces.ISupportInventoryTransferByDoc.Details {
            get {
                // Returns a snapshot array, so adding to the result does not change the details
                // collection.
                return StockAssemblyDetails.ToArray();
            }
        }

        StockLocations IMasterLocation.Location => this.StockLocation;

        IList<IDetailLocation> IMasterLocation.Details => this.StockAssemblyDetails.ToArray();

        // All four audit properties read the first DocumentInfo row and give null when no row
        // exists yet.
        public string FirstCreatedUser => DocumentInfo.Select(o => o.FirstCreatedUser).FirstOrDefault()?.UserName;

        public DateTime? FirstCreatedDate => DocumentInfo.Select(o => (DateTime?)o.FirstCreatedDate).FirstOrDefault();

        public string LastModifiedUser => DocumentInfo.Select(o => o.LastModifiedUser).FirstOrDefault()?.UserName;

        public DateTime? LastModifiedDate => DocumentInfo.Select(o => (DateTime?)o.LastModifiedDate).FirstOrDefault();

        public int DocInfoPrintCount => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();

        #region SysaVelCloudDataFlow.UnitCost
        bool fUseStandardUnitCost = false;
        [ImmediatePostData]
        public bool UseStandardUnitCost {
            get { return fUseStandardUnitCost; }
            set { SetPropertyValue("UseStandardUnitCost", ref fUseStandardUnitCost, value); }
        }
        decimal fStandardUnitCost;
        // The editor is disabled while UseStandardUnitCost is off, but the value is still kept and
        // filled from price history.
        [Appearance("DisableStandardUnitCost", Enabled = false, Criteria = "UseStandardUnitCost = False")]
        [Sys.Attributes.UnitCostMember()]
        public decimal StandardUnitCost {
            get { return fStandardUnitCost; }
            set { SetPropertyValue("StandardUnitCost", ref fStandardUnitCost, value); }
        }
        protected override decimal GetTotalCost() {
            // With the flag on, a StandardUnitCost of 2.50 and a Qty of 4 give 10.00; with it off,
            // the base calculation is used.
            if (UseStandardUnitCost)
                return this.StandardUnitCost * this.Qty;
            else return base.GetTotalCost();
        }
        #endregion

        public override void AfterConstruction() {
            base.AfterConstruction();

            // The Id is assigned at construction so DocumentInfo and the delete cleanup have a key
            // before the first save.
            this.Id = Guid.NewGuid();
            AssemblyDate = AppData.WorkingDate;
        }

        protected override void LoadBOM(StockBOM bom) {

            // Loading a BOM replaces the detail rows: existing rows are deleted first, so a null
            // BOM leaves the document with no details.
            Session.Delete(this.StockAssemblyDetails);

            if (bom != null) {

                // Rows are added in BOM Pos order, one StockAssemblyDetail for each BOM detail,
                // with a change event raised after each row.
                foreach (StockBOMDetail detail in bom.BOMDetails.OrderBy(o => o.Pos)) {
                    StockAssemblyDetail NewRow = new StockAssemblyDetail(this.Session, detail, this);
                    this.StockAssemblyDetails.Add(NewRow);
                    this.RaisePropertyChangedEvent("StockAssemblyDetails");
                }

            }


        }

        protected override IList<BOMDetailBase> GetDetailItems() {
            return StockAssemblyDetails.ToArray();
        }

        #region IDocBase

        string IDocBase.DocCode => this.AssemblyCode;
        DateTime IDocDate.DocDate { get => this.AssemblyDate; set => this.AssemblyDate = value; }
        string IDocBase.Description => Description;
        #endregion

        #region ISupportStockPosting Members

        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting() {
            // The header is added after the detail rows, so posting sees every component row and
            // then the assembled item itself.
            var list = this.StockAssemblyDetails.Cast<IStockTransactionItem>().ToList();
            list.Add(this);

            return list.ToArray();
        }

        // Names the two table types this document's postings relate to.
        public PelriNo.Common.TableType[] TableTypes() {
            return new[] { PelriNo.Common.TableType.StockAssembly, PelriNo.Common.TableType.StockAssemblyDetails };
        }



        #endregion

        #region SysaVelCloudDataFlow
        Stocks IStockTransactionItem.Stock {
            get {
                return this.Stock;
            }
        }

        StockLocations IMultiLocation.StockLocation {
            get { return StockLocation; }
            set { StockLocation = value; }
        }

        UOMs IStockTransactionItem.UOM {
            get { return UOM; }
            set { UOM = value; }
        }

        // The setter ignores writes; the posted unit price is always the header's UnitCost.
        decimal IStockTransactionItem.UnitPrice { get => UnitCost; set { } }
        #endregion
        #region ISerialNumberDoc
        public IList<PelriNo.Common.ISerialNumber> SerialNumbers {
            get {
                // The details and the header itself are all returned as serial-number carriers.
                if (StockAssemblyDetails != null) {
                    var result = StockAssemblyDetails.Select(o => o).ToList<PelriNo.Common.ISerialNumber>();
                    result.Add(this);
                    return result;
                }
                return null;
            }
        }
        #endregion
        #region ISerialNumberStockIn
        protected override PelriNo.Common.StockPostingType PostingType {
            get {
                // Marks the header's own posting as stock-in.
                return Common.StockPostingType.StockIn;
            }
        }
        #endregion

        #region IReferenceSimple
        string IReferenceSimple.ReferenceNo => this.ReferenceNo;
        #endregion

        #region INegativeStockControl
        Guid INegativeStockControl.DocumentId {
            get { return this.Id; }
        }
        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems {
            get {
                return this.StockAssemblyDetails.Cast<INegativeStockControlItem>();
            }
        }
        #endregion
        #region INegativeStockControlItem
        // The header is stock coming in, so its out quantity is the negated Qty: a Qty of 5 gives
        // -5.
        decimal INegativeStockControlItem.StockOutQty => -Qty;

        StockLocations INegativeStockControlItem.StockLocation => StockLocation;
        #endregion

        #region INegativeBatchNoControl
        // Batch-number control sees only the header, while negative-stock and reorder control see
        // only the detail rows.
        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems {
            get {
                return new StockAssembly[] { this };
            }
        }
        #endregion

        #region IStockReorderLevelControl
        Guid IStockReorderLevelControl.DocumentId => Id;

        IEnumerable<IStockReorderLevelControlItem> IStockReorderLevelControl.StockReorderControlItems => StockAssemblyDetails.Cast<IStockReorderLevelControlItem>();
        #endregion
        #region IStockDetailWithUOM
        decimal IStockDetailWithUOM.UnitPrice => UnitCost;
        #endregion
        #region IMasterObject
        System.Collections.IList IMasterObject.DetailsCollection => StockAssemblyDetails;
        #endregion
        #region IBatchNo
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase IBatchNo.Doc => this;

        PelriNo.BO.BatchNumber.StockBatchNumbers fStockBatchNumber;
        // Enabled only when the chosen Stock uses batch numbers, required only while
        // IsBatchNoRequired is true, and its choices are limited by StockBatchNumberCriteria.
        [Persistent("StockBatchNumberId"),
        Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False"),
        DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria)),
        DisplayName("Batch No"),
        SysaVelModule2Member(ModuleValue2.Manufacture2),
        RuleRequiredField("StockAssembly_StockBatchNumber_Required", "Save", TargetCriteria = nameof(IsBatchNoRequired)),
        ImmediatePostData,
        EditorAlias("StockBatchNumberPropertyEditor"),
        NonCloneable]
        public PelriNo.BO.BatchNumber.StockBatchNumbers StockBatchNumber {
            get { return fStockBatchNumber; }
            set { SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
        }
        [System.ComponentModel.Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria => Helpers.StockBatchNumberHelper.GetStockBatchNumberCriteria(this.Session, this.Stock);

        // A plain non-persistent flag with no change notification; it starts false, so the
        // required-batch rule does not apply until something sets it.
        bool _IsBatchNoRequired = false;
        [NonPersistent, ImmediatePostData, System.ComponentModel.Browsable(false)]
        public bool IsBatchNoRequired {
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }
        #endregion
        #region IBatchNoIn
        [VisibleInDetailView(false), VisibleInListView(false)]
        public IDocBase Doc { get => this; }
        #endregion

        #region ISerialNumberStockIn
        private Common.StockInOutSerialNoType _StockType;
        [VisibleInDetailView(false), VisibleInListView(false), Appearance("StockType", Enabled = false)]
        public Common.StockInOutSerialNoType StockType {
            get { return _StockType; }
            set { SetPropertyValue(nameof(StockType), ref _StockType, value); }
        }


        // Delayed storage means the text loads on first access; SerialNumberRange and SerialNoCol
        // both read it and so trigger that load.
        [VisibleInDetailView(false), VisibleInListView(false),
        Appearance("SerialNumber", Enabled = false),
        DelayedAttribute(true),
        Size(SizeAttribute.Unlimited),
        SysaVelModule1Member(ModuleValue.Sales)]
        public string SerialNumber {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumber), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false),
        Appearance("SerialNumberRef1", Enabled = false),
        SysaVelModule1Member(ModuleValue.Sales),
        Size(SizeAttribute.Unlimited)
        ]
        public string SerialNumberRef1 {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumberRef1), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false),
        Appearance("SerialNumberRef2", Enabled = false),
        SysaVelModule1Member(ModuleValue.Sales),
        Size(SizeAttribute.Unlimited)
        ]
        public string SerialNumberRef2 {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumberRef2), value); }
        }

        [NonPersistent, SysaVelModule1Member(ModuleValue.Sales), VisibleInDetailView(false), VisibleInListView(false)]
        public string SerialNumberRange {
            get {
                string result;
                // An empty or null SerialNumber gives an empty string; otherwise the helper
                // expands it and the numbers are joined with commas.
                if (!string.IsNullOrEmpty(SerialNumber)) {
                    var numbers = Helpers.SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    result = string.Join(",", numbers);
                    return result;
                }
                else return "";
            }
        }

        [NonPersistent, ImmediatePostData, SysaVelModule1Member(ModuleValue.Sales), EditorAlias("SysaVelSerialNumberEditor"), DisplayName("Serial No")]
        public string SerialNoCol {
            get {
                // The getter reports "Yes" when any serial text is stored and an empty string
                // otherwise.
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                return "";
            }
            set { SetPropertyValue(nameof(SerialNoCol), value); }
        }
        #endregion
        #region IUniqueKey
        string IUniqueKey.GetCurrentCode() {
            return this.AssemblyCode;
        }

        // Unlike OnSaving, this overwrites any existing code with a newly generated one.
        void IUniqueKey.GetNextCode() {
            this.AssemblyCode = Helpers.AutoCodeGenerator.GenerateNextDocCode(this.Session, this.ClassInfo, this.AssemblyDate, this.Project);
        }

        string IUniqueKey.TableName => nameof(StockAssembly);

        string IUniqueKey.DocCodeColumnName => nameof(AssemblyCode);

        string IUniqueKey.DocCodePropertyName => nameof(AssemblyCode);
        #endregion
        #region IMasterProject
        PelriNo.BO.Others.Project IMasterProject.Project { get => Project; }

        IList<IDetailProject> IMasterProject.Details => null;
        #endregion
    }
}
