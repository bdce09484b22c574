/*
 * Defines one persistent XPO detail line of a StockOB document, holding the item, unit, quantity,
 * cost and amount together with the project, cost centre, location, serial and batch data it is
 * posted under. Many interfaces are implemented explicitly, and each forwards to the line's own
 * properties or to the owning StockOB, so shared stock routines can read and fill the line without
 * knowing its concrete type. Changing Stock drives the rest: OnChanged clears or refills dependent
 * fields, and the lookups for UOM and batch number filter on the chosen Stock. Appearance
 * attributes read the master's project, location and cost centre through the Master* properties to
 * lock the matching fields on the line.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Others;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace PelriNo.BO.Stock
{
	/// <summary>
	/// When the master StockOB already has a project, location or cost centre, the line's own field
	/// is greyed and disabled. Sub-item lines lock Stock and UOM, and bundled lines turn every item
	/// green and bold.
	/// </summary>
	[Appearance("UseMasterProject", Enabled = false, FontColor = "Gray", Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
	[Appearance("UseMasterLocation", Enabled = false, FontColor = "Gray", Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
	[Appearance("UseMasterCostCentre", Enabled = false, FontColor = "Gray", Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
	[Appearance("SubItem_Disabled", Enabled = false, FontColor = "Gray", Criteria = "IsSubItem = True", TargetItems = "Stock;UOM")]
	[Appearance("Bundled_Green", FontColor = "Green", FontStyle = FontStyle.Bold, Criteria = "IsBundled = True", TargetItems = "*")]
	[RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    [ProcessCurrentObject(false)]
    public class StockOBDetails : XPBaseObject, IPosition, IStockItemBase, IStockTransactionItem, IDetailBase, IBaseObject, IMultiLocation, IStockItemDescription, ISupportAmount, ISupportCostCentre, ISupportProject, IMasterDetailObject, IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockInOut, IStockDetailWithUOM, IDetailLocation, IBatchNo, IStockBalanceByLocation, IStockBundle, IStockEntriesItem, ISupportLoadStock, IStockInExcelImport
    {
        /// <summary>
        /// Backing field for StockType. It is hidden in every view and never shown for editing.
        /// </summary>
        StockInOutSerialNoType _StockType;
        BO.BatchNumber.StockBatchNumbers fStockBatchNumber;
        /// <summary>
        /// Plain field that XPO does not track or persist. The save rule on StockBatchNumber reads
        /// it.
        /// </summary>
        bool _IsBatchNoRequired;
        /// <summary>
        /// Nullable backing field for IsBundled. The IStockBundle view of it treats null as false.
        /// </summary>
        bool? _IsBundled;
        bool _IsSubItem;
        Guid _BundledTransactionId;
        /// <summary>
        /// XPO constructor. The session passed in owns the object and all of its reference lookups.
        /// </summary>
        public StockOBDetails(Session session) : base(session) { }
        /// <summary>
        /// AfterConstruction runs for newly created objects, not for ones loaded from the database.
        /// It gives the line a fresh Guid key and sets IsBundled to false, so new lines never start
        /// with a null bundle flag.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = System.Guid.NewGuid();
            IsBundled = false;
            base.AfterConstruction();
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Only a change of the Stock reference triggers the dependent-field logic below.
            if (propertyName == nameof(Stock))
            {
                // Clearing the item wipes every value tied to it, so no unit, quantity or price
                // from the previous item is left behind. Description becomes an empty string
                // rather than null, which still counts as "Not IsNull(Description)" for the
                // required rule on Stock.
                if (Stock == null)
                {
                    Description = string.Empty;
                    UOM = null;
                    Qty = 0;
                    Price = 0;
                    Note = null;
                }
                else
                {
                    // Choosing an item overwrites Note with the item's FurtherDescription,
                    // discarding any text typed earlier. Description is left as it was.
                    Note = Stock.FurtherDescription;
                }
            }
            // The base call comes after the dependent fields are updated, so listeners on Stock
            // already see the reset or refilled values.
            base.OnChanged(propertyName, oldValue, newValue);
        }
        /// <summary>
        /// The setter casts with "as", so assigning a master of any type other than StockOB leaves
        /// StockOB null.
        /// </summary>
        protected IMasterObject MasterObject
        {
            get
            {
                return StockOB;
            }
            set
            {
                StockOB = value as StockOB;
            }
        }
        /// <summary>
        /// Detail lines carry no reference number of their own, so this always returns an empty
        /// string.
        /// </summary>
        string IDetailBase.ReferenceNo
        {
            get { return string.Empty; }
        }
        /// <summary>
        /// Every line of this document is posted as stock coming in, whatever the sign of Qty.
        /// </summary>
        StockPostingType IStockTransactionItem.PostingType
        {
            get { return StockPostingType.StockIn; }
        }
        /// <summary>
        /// The transaction unit price reads and writes Price directly.
        /// </summary>
        decimal IStockTransactionItem.UnitPrice
        {
            get { return Price; }
            set { Price = value; }
        }
        /// <summary>
        /// Returns Amount unchanged, with no currency conversion applied here.
        /// </summary>
        decimal ISupportAmount.AmountLocal
        {
            get { return Amount; }
        }
        /// <summary>
        /// Same mapping as the protected MasterObject property, exposed for IMasterDetailObject
        /// callers.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject
        {
            get
            {
                return StockOB;
            }
            set
            {
                StockOB = value as StockOB;
            }
        }
        /// <summary>
        /// Null when the line has no master. A non-null value disables the line's Project through
        /// the UseMasterProject appearance rule.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public BO.Others.Project MasterProject
        {
            get { return StockOB == null ? null : StockOB.Project; }
        }
        BO.Others.Project IDetailProject.Project
        {
            get { return Project; }
            set { Project = value; }
        }
        /// <summary>
        /// Returns the StockOB itself, so StockOB must implement IMasterProject for this to
        /// compile.
        /// </summary>
        IMasterProject IDetailProject.MasterObject
        {
            get { return StockOB; }
        }
        /// <summary>
        /// Null without a master. A non-null value locks CostCentre on the line.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return StockOB == null ? null : StockOB.CostCentre; }
        }
        CostCentre IDetailCostCentre.CostCentre
        {
            get { return CostCentre; }
            set { CostCentre = value; }
        }
        IMasterCostCentre IDetailCostCentre.MasterObject
        {
            get { return StockOB; }
        }
        /// <summary>
        /// Null without a master. A non-null value locks StockLocation on the line.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation
        {
            get { return StockOB == null ? null : StockOB.StockLocation; }
        }
        /// <summary>
        /// Location interface members map to the StockLocation property.
        /// </summary>
        StockLocations IDetailLocation.Location
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }
        IMasterLocation IDetailLocation.MasterObject
        {
            get { return StockOB; }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType 
        {
            get { return _StockType; }
            set
            {
                SetPropertyValue(nameof(StockType), ref _StockType, value);
            }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        public IDocBase Doc
        {
            get
            {
                return StockOB;
            }
        }
        /// <summary>
        /// Delayed loading means the unlimited text is fetched from the database only when first
        /// read, not with the rest of the row.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [Size(SizeAttribute.Unlimited), Delayed(true)]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue(nameof(SerialNumber), value); }
        }
        /// <summary>
        /// Stored through the delayed-property accessors, the same way as SerialNumber.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef1), value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue(nameof(SerialNumberRef2), value); }
        }
        /// <summary>
        /// Expands the stored SerialNumber through the helper and joins the resulting entries with
        /// commas. Returns an empty string when no serial number is stored.
        /// </summary>
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    var list = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", list);
                }
                return "";
            }
        }
        /// <summary>
        /// The getter depends only on SerialNumber and returns "Yes" when one exists, otherwise an
        /// empty string. This gives the serial-number editor a column to show.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [DevExpress.Xpo.DisplayName("Serial No")]
        public string SerialNoCol
        {
            get { 
                if(!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                return "";
            }
            set
            {
                SetPropertyValue<string>(nameof(SerialNoCol), value);
            }
        }
        /// <summary>
        /// Stored in the StockBatchNumberId column, with lookup choices taken from
        /// StockBatchNumberCriteria. The field is disabled until an item that uses batch numbers is
        /// chosen. It is required on save only when IsBatchNoRequired is true, and NonCloneable
        /// keeps copies of the line from carrying the batch across.
        /// </summary>
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber",
            Enabled = false,
            Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [NonCloneable]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [SysaVelModule2Member(ModuleValue2.BatchNo)]
        [RuleRequiredField("StockOBDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public BO.BatchNumber.StockBatchNumbers StockBatchNumber
        {
            get
            {
                return fStockBatchNumber;
            }
            set
            {
                SetPropertyValue("StockBatchNumber", ref fStockBatchNumber, value);
            }
        }
        /// <summary>
        /// Rebuilt on every read from the session and the current Stock, so the batch lookup
        /// follows item changes.
        /// </summary>
        [Browsable(false)]
        public DevExpress.Data.Filtering.CriteriaOperator StockBatchNumberCriteria
        {
            get
            {
                return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
            }
        }
        /// <summary>
        /// Not persisted, so it reads false again after reload until something sets it. The setter
        /// assigns the field directly and raises no change notification.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            get
            {
                return _IsBatchNoRequired;
            }
            set
            {
                _IsBatchNoRequired = value;
            }
        }
        /// <summary>
        /// Batch-number routines resolve the owning document through the StockOB master.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase IBatchNo.Doc
        {
            get { return StockOB; }
        }
        /// <summary>
        /// Read-only view of Price for UOM-based stock routines.
        /// </summary>
        decimal IStockDetailWithUOM.UnitPrice
        {
            get { return this.Price; }
        }
        Stocks IStockBalanceByLocation.Stock
        {
            get { return this.Stock; }
        }
        /// <summary>
        /// Returns the master's Id when the master is an IDocBase. Returns Guid.Empty when there is
        /// no master or it is of another type.
        /// </summary>
        Guid IStockBalanceByLocation.DocumentId
        {
            get
            {
                if (MasterObject is IDocBase imaster)
                {
                    return imaster.Id;
                }
                return System.Guid.Empty;
            }
        }
        /// <summary>
        /// Goes through MasterObject, so the same StockOB cast and null-on-mismatch behaviour
        /// applies.
        /// </summary>
        void IStockBalanceByLocation.SetMaster(IMasterObject master)
        {
            this.MasterObject = master;
        }
        void IStockBalanceByLocation.SetLocation(StockLocations location)
        {
            StockLocation = location;
        }
        /// <summary>
        /// Setting Stock here fires OnChanged. The master's further description then replaces Note,
        /// or the dependent fields are cleared when null is passed.
        /// </summary>
        void IStockBalanceByLocation.SetStock(Stocks stock)
        {
            Stock = stock;
        }
        /// <summary>
        /// Writes the quantity straight to Qty, with the same rounding attribute and post-data
        /// behaviour as user entry.
        /// </summary>
        void IStockBalanceByLocation.SetQuitity(decimal qty)
        {
            Qty = qty;
        }
        void IStockBalanceByLocation.SetUOM(UOMs uom)
        {
            UOM = uom;
        }
        /// <summary>
        /// Hidden and not editable in the UI. It is set in code when the line belongs to a bundle
        /// and drives the green appearance rule.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool? IsBundled
        {
            get { return _IsBundled; }
            set
            {
                SetPropertyValue(nameof(IsBundled), ref _IsBundled, value);
            }
        }
        /// <summary>
        /// Marks the line as a sub-item, which locks Stock and UOM through the SubItem_Disabled
        /// appearance rule.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool IsSubItem
        {
            get { return _IsSubItem; }
            set
            {
                SetPropertyValue(nameof(IsSubItem), ref _IsSubItem, value);
            }
        }
        /// <summary>
        /// Guid that ties the lines of one bundle together. It is never shown in the UI.
        /// </summary>
        [Browsable(false)]
        public Guid BundledTransactionId
        {
            get { return _BundledTransactionId; }
            set
            {
                SetPropertyValue(nameof(BundledTransactionId), ref _BundledTransactionId, value);
            }
        }
        /// <summary>
        /// A null IsBundled is reported as false, so bundle routines always get a definite answer.
        /// </summary>
        bool IStockBundle.IsBundled
        {
            get {
                if (!IsBundled.HasValue)
                    return false;
                return IsBundled.Value;
            }
        }
        /// <summary>
        /// Bundle pricing reads and writes the same Price field as the transaction interfaces.
        /// </summary>
        decimal IStockBundle.UnitPrice
        {
            get
            {
                return Price;
            }
            set
            {
                Price = value;
            }
        }
        /// <summary>
        /// Entry-item members map one-to-one onto Stock, UOM, Price and the StockOB master.
        /// </summary>
        Stocks IStockEntriesItem.Stock { get { return Stock; } }
        UOMs IStockEntriesItem.UOM { get => UOM; set => UOM = value; }
        decimal IStockEntriesItem.Price { get => Price; set => Price = value; }
        IDocBase IStockEntriesItem.Doc { get { return StockOB; } }
        /// <summary>
        /// Tags prices read through IStockEntriesItem with the SOB price type.
        /// </summary>
        StockEntriesPriceType IStockEntriesItem.PriceType { get { return StockEntriesPriceType.SOB; } }

        Guid fId;
        /// <summary>
        /// Key(true) lets XPO generate the key. AfterConstruction also assigns a new Guid on
        /// creation.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue("Id", ref fId, value);
            }
        }
        StockOB fStockOB;
        /// <summary>
        /// One side of the StockOBDetailsReferencesStockOB association, stored in the StockOBId
        /// column. Setting it adds the line to that master's collection of detail lines.
        /// </summary>
        [Association("StockOBDetailsReferencesStockOB")]
        [Persistent("StockOBId")]
        public StockOB StockOB
        {
            get
            {
                return fStockOB;
            }
            set
            {
                SetPropertyValue("StockOB", ref fStockOB, value);
            }
        }
        Stocks fStock;
        /// <summary>
        /// The lookup offers only active items with no item type code. The line may be saved
        /// without an item only while Description is null, so once it has any description, even an
        /// empty one, an item is required.
        /// </summary>
        [Persistent("StockId")]
        [ImmediatePostData]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '')")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Description)")]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get
            {
                return fStock;
            }
            set
            {
                SetPropertyValue("Stock", ref fStock, value);
            }
        }
        /// <summary>
        /// Hidden ordering value for the line within its document.
        /// </summary>
        int fPos;
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get
            {
                return fPos;
            }
            set
            {
                SetPropertyValue("Pos", ref fPos, value);
            }
        }
        /// <summary>
        /// Short hidden label of at most 5 characters.
        /// </summary>
        string fNumbering;
        [Size(5)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Numbering
        {
            get
            {
                return fNumbering;
            }
            set
            {
                SetPropertyValue("Numbering", ref fNumbering, value);
            }
        }
        /// <summary>
        /// Free text of up to 250 characters. Selecting an item does not fill it.
        /// </summary>
        string fDescription;
        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue("Description", ref fDescription, value);
            }
        }
        /// <summary>
        /// Unlimited rich text, edited in a popup. It is filled from the item's FurtherDescription
        /// when Stock changes.
        /// </summary>
        string fNote;
        [XafDisplayName("Further Desc"), Size(SizeAttribute.Unlimited), EditorAlias("RichTextPopopPropertyEditor")]
        [ExcelTemplateMember]
        public string Note
        {
            get
            {
                return fNote;
            }
            set
            {
                SetPropertyValue<string>(nameof(Note), ref fNote, value);
            }
        }
        /// <summary>
        /// Lookup limited to active units that belong to this line's Stock. The field is required
        /// and enabled only once an item is chosen.
        /// </summary>
        UOMs fUOM;
        [Persistent("UOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock)")]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            get
            {
                return fUOM;
            }
            set
            {
                SetPropertyValue("UOM", ref fUOM, value);
            }
        }
        /// <summary>
        /// Stored as decimal(28,8) with quantity rounding. ImmediatePostData sends each edit back
        /// at once, so values calculated from Qty refresh straight away.
        /// </summary>
        decimal fQty;
        [ImmediatePostData, DbType("decimal(28,8)")]
        [Rounding(typeof(QtyRounding))]
        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("QtyPropertyEditor")]
        [ExcelTemplateMember]
        public decimal Qty
        {
            get
            {
                return fQty;
            }
            set
            {
                SetPropertyValue(nameof(Qty), ref fQty, value);
            }
        }
        /// <summary>
        /// Shown to users as "Cost". It is stored as decimal(28,8) and rounded with the price
        /// rounding class.
        /// </summary>
        decimal fPrice;
        [DevExpress.Xpo.DisplayName("Cost"), DbType("decimal(28,8)")]
        [Appearance("Price", Enabled = false, Criteria = "IsNull(Stock)")]
        [Rounding(typeof(PriceRounding))]
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal Price
        {
            get
            {
                return fPrice;
            }
            set
            {
                SetPropertyValue(nameof(Price), ref fPrice, value);
            }
        }
        /// <summary>
        /// Read-only in the UI, calculated by CurrencyCalculator from Price * Qty. For example,
        /// price 2.5 and quantity 4 give 10 before any rounding the calculator applies.
        /// </summary>
        decimal fAmount;
        [ModelDefault("AllowEdit", "false"), UnitCostMember]
        [CalculatedValue(typeof(CurrencyCalculator), "Price * Qty")]
        public decimal Amount
        {
            get
            {
                return fAmount;
            }
            set
            {
                SetPropertyValue(nameof(Amount), ref fAmount, value);
            }
        }
        BO.Others.Project fProject;
        /// <summary>
        /// Lookup offers only active projects. The custom rule checks the selection only for lines
        /// that have an item.
        /// </summary>
        [Persistent("ProjectId")]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(Stock)")]
        [ExcelTemplateMember]
        public BO.Others.Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                SetPropertyValue("Project", ref fProject, value);
            }
        }
        CostCentre fCostCentre;
        /// <summary>
        /// Lookup offers only active cost centres. No required rule is attached here.
        /// </summary>
        [Persistent("CostCentreId")]
        [DataSourceCriteria("IsActive = True")]
        [ExcelTemplateMember]
        public CostCentre CostCentre
        {
            get
            {
                return fCostCentre;
            }
            set
            {
                SetPropertyValue("CostCentre", ref fCostCentre, value);
            }
        }
        StockLocations fStockLocation;
        /// <summary>
        /// The custom location rule applies only when Stock is set.
        /// </summary>
        [Persistent("StockLocationId")]
        [RuleCompulsorySelectDetailLocation(TargetCriteria = "Not IsNull(Stock)")]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            get
            {
                return fStockLocation;
            }
            set
            {
                SetPropertyValue("StockLocation", ref fStockLocation, value);
            }
        }
        /// <summary>
        /// Hidden code of up to 20 characters.
        /// </summary>
        string fItemTypeCode;
        [Size(20)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string ItemTypeCode
        {
            get
            {
                return fItemTypeCode;
            }
            set
            {
                SetPropertyValue("ItemTypeCode", ref fItemTypeCode, value);
            }
        }
        /// <summary>
        /// Ref1 to Ref5 are hidden free-text fields, each up to 50 characters.
        /// </summary>
        string fRef1;
        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref1
        {
            get
            {
                return fRef1;
            }
            set
            {
                SetPropertyValue(nameof(Ref1), ref fRef1, value);
            }
        }
        string fRef2;
        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref2
        {
            get
            {
                return fRef2;
            }
            set
            {
                SetPropertyValue(nameof(Ref2), ref fRef2, value);
            }
        }
        string fRef3;
        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref3
        {
            get
            {
                return fRef3;
            }
            set
            {
                SetPropertyValue(nameof(Ref3), ref fRef3, value);
            }
        }
        string fRef4;
        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref4
        {
            get
            {
                return fRef4;
            }
            set
            {
                SetPropertyValue(nameof(Ref4), ref fRef4, value);
            }
        }
        string fRef5;
        [Size(50)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string Ref5
        {
            get
            {
                return fRef5;
            }
            set
            {
                SetPropertyValue(nameof(Ref5), ref fRef5, value);
            }
        }
        /// <summary>
        /// Stored as a date-only column, so any time part is dropped. It belongs to the stock aging
        /// module.
        /// </summary>
        DateTime? fStockAgingDate;
        [SysaVelModule3Member(ModuleValue3.StockAging)]
        [DbType("date")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public DateTime? StockAgingDate
        {
            get
            {
                return fStockAgingDate;
            }
            set
            {
                SetPropertyValue(nameof(StockAgingDate), ref fStockAgingDate, value);
            }
        }
    }
}
