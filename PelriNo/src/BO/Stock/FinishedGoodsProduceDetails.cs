/*
 * Represents one persisted detail line of a finished-goods-produce document. Each line records a
 * stock item posted as stock-in, with its quantity, price, amount, location, project, cost centre,
 * batch and serial data. Quantity usually comes from packing. Picking a PackingUOM copies its rate
 * into PackingQty, and any change to PackingQty or Packing resets Qty to their product. Clearing
 * Stock on a user edit blanks the dependent fields. Most explicit interface members map either
 * onto the line's own properties or onto its header FinishedGoodsProduce. The packing display
 * properties query the stock's active UOMs to split Qty into whole highest-UOM packs and leftover
 * base units.
 */
#pragma warning disable CA1416
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.ValidationRules;
using System;
using System.Linq;
using System.Collections.Generic;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Validation;
using System.Data;

namespace PelriNo.BO.Stock
{    
    /// <summary>
    /// When the header already carries a project, location or cost centre, the matching line field
    /// is greyed and locked. The criteria read the MasterProject, MasterLocation and
    /// MasterCostCentre properties defined below, and each of these is null when the line has no
    /// header.
    /// </summary>
    [DevExpress.ExpressApp.ConditionalAppearance.AppearanceAttribute("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
    [DevExpress.ExpressApp.ConditionalAppearance.AppearanceAttribute("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
    [DevExpress.ExpressApp.ConditionalAppearance.AppearanceAttribute("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
    [PelriNo.Attributes.ProcessCurrentObject(true)]
    [CopyAlias("StkDocDtl")]
    public class FinishedGoodsProduceDetails : XPBaseObject, IStockPostingItem, IBaseObject, IStockTransactionItem, IStockItemDescription, PelriNo.Sys.Interfaces.IPosition, IReferenceSimple, IMultiLocation, ISupportProject, ISupportCostCentre, ISupportAmount, ISupportNetAmount, ISupportTaxExclusiveAmount, IStockItemBase, IDetailBase, IMasterDetailObject, IDetailProject, IDetailLocation, IDetailCostCentre, ISerialNumber, ISerialNumberStockIn, INumbering, IStockDetailWithUOM, ISupportZoomIn, IBatchNoIn, IBatchNo, IStockBalanceByLocation, ISupportGroupFooter, IPackingUOMStock, IPackingUOM, IStockInExcelImport, INegativeStockControlItem
    {
        public FinishedGoodsProduceDetails(Session session)
            : base(session)
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place any code here.
        }
        /// <summary>
        /// Runs only for objects created in code or the UI, not for ones loaded from storage. It
        /// gives every new line its own Guid key before anything else touches it.
        /// </summary>
        public override void AfterConstruction()
        {
            // Place here your initialization code.
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        /// <summary>
        /// This is the packing-to-quantity chain. Choosing a PackingUOM of rate 12 sets PackingQty
        /// to 12, and that assignment re-enters OnChanged and recomputes Qty. Then entering Packing
        /// 3 gives Qty = 12 × 3 = 36.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == "PackingUOM")
            {
                // Clearing PackingUOM leaves PackingQty and Qty at their last values.
                if(PackingUOM != null) PackingQty = PackingUOM.Rate;
            }
            else if (propertyName == "PackingQty" || propertyName == "Packing")
            {
                    // A Qty typed directly is overwritten the next time Packing or PackingQty
                    // changes. Either factor at zero makes Qty zero.
                    this.Qty = this.PackingQty * this.Packing;
            }
            // The base call comes last, so change notifications for Qty or PackingQty raised by
            // the steps above fire before the notification for the property that started the
            // chain.
            base.OnChanged(propertyName, oldValue, newValue);
        }

        private Guid fId;
        [KeyAttribute(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<Guid>(nameof(Id), ref fId, value); }
        }

        /// <summary>
        /// This is the owning header. The header provides the master project, location and cost
        /// centre, and the IDocBase identity used by the serial, batch and zoom-in members.
        /// </summary>
        private FinishedGoodsProduces fFinishedGoodsProduce;
        [Association("FinishedGoodsProduceDetailsReferencesFinishedGoodsProduces")]
        [Persistent("FinishedGoodsProduceId")]
        public FinishedGoodsProduces FinishedGoodsProduce
        {
            get { return fFinishedGoodsProduce; }
            set { SetPropertyValue<FinishedGoodsProduces>(nameof(FinishedGoodsProduce), ref fFinishedGoodsProduce, value); }
        }

        private int fPos;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int Pos
        {
            get { return fPos; }
            set { SetPropertyValue<int>(nameof(Pos), ref fPos, value); }
        }

        private string fNumbering;
        [Size(5)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Numbering
        {
            get { return fNumbering; }
            set { SetPropertyValue<string>(nameof(Numbering), ref fNumbering, value); }
        }

        private Stocks fStock;
        /// <summary>
        /// Only active, non-bundled stock items without an item type code are offered.
        /// ImmediatePostData pushes the reset below to the UI as soon as the stock is cleared.
        /// </summary>
        [ImmediatePostData]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') And IsBundled = False")]
        [Persistent("StockId")]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get { return fStock; }
            set
            {
                SetPropertyValue<Stocks>(nameof(Stock), ref fStock, value);
                // The reset runs only for edits, never while XPO is loading or saving the object.
                // Otherwise reading a line with no stock back from storage would wipe its stored
                // fields.
                if (!IsLoading && !IsSaving)
                {
                    // Only clearing the stock resets anything. Switching to a different stock
                    // keeps the old UOM, packing, price and description.
                    if (value == null)
                    {
                        this.Description = string.Empty;
                        this.Qty = 0;
                        this.UnitPrice = 0;
                        // The chained assignment sets PackingQty and then Packing. Each one passes
                        // through OnChanged and recomputes Qty as 0 × 0, which matches the
                        // explicit zero above.
                        UOM = null; PackingUOM = null; this.Packing = this.PackingQty = 0;
                    }
                }
            }
        }

        private string fDescription;
        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue<string>(nameof(Description), ref fDescription, value); }
        }

        private string fNote;
        [XafDisplayName("Further Desc")]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("RichTextPopopPropertyEditor")]
        [ExcelTemplateMember]
        public string Note
        {
            get { return fNote; }
            set { SetPropertyValue<string>(nameof(Note), ref fNote, value); }
        }

        private UOMs fUOM;
        /// <summary>
        /// Offers only active UOMs belonging to the line's stock. The UOM is required only when a
        /// stock is chosen, so an empty line can still be saved past this rule.
        /// </summary>
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock)")]
        [ExcelTemplateMember]
        [Appearance("UOM", Criteria = "IsNull(Stock)", Enabled = false)]
        [Persistent("UOMId")]
        public UOMs UOM
        {
            get { return fUOM; }
            set { SetPropertyValue<UOMs>(nameof(UOM), ref fUOM, value); }
        }

        /// <summary>
        /// ImmediatePostData makes the rate copy into PackingQty in OnChanged visible in the UI at
        /// once.
        /// </summary>
        private UOMs fPackingUOM;
        [ExcelTemplateMember]
        [Persistent("PackingUOMId")]
        [ImmediatePostData]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("PackingUOM", Criteria = "IsNull(Stock)", Enabled = false)]
        [XafDisplayName("P UOM")]
        public UOMs PackingUOM
        {
            get { return fPackingUOM;}
            set { SetPropertyValue<UOMs>(nameof(PackingUOM), ref fPackingUOM, value); }
        }

        private decimal fPacking;
        [ImmediatePostData]
        [ExcelTemplateMember]
        [EditorAlias("PackingStockPropertyEditor")]
        [DbType("decimal(28,8)")]
        public decimal Packing
        {
            get { return fPacking; }
            set { SetPropertyValue<decimal>(nameof(Packing), ref fPacking, value); }
        }

        /// <summary>
        /// Users cannot edit this by default. It is filled from PackingUOM.Rate and acts as the
        /// multiplier that turns Packing into Qty.
        /// </summary>
        private decimal fPackingQty;
        [ImmediatePostData]
        [ExcelTemplateMember]
        [XafDisplayName("PQty")]
        [EditorAlias("PackingQtyStockPropertyEditor")]
        [DbType("decimal(28,8)")]
        [ModelDefault("AllowEdit", "false")]
        public decimal PackingQty
        {
            get { return fPackingQty; }
            set { SetPropertyValue<decimal>(nameof(PackingQty), ref fPackingQty, value); }
        }

        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string PackingUOMInfo
        {
            // Builds a text such as "3 CTN x 12 PCS" from Packing, PackingUOM code, PackingQty and
            // the stock's base UOM code. It is empty unless both a stock and a packing UOM are
            // set, and it expects Stock.BaseUOM to be present.
            get
            {
                if (this.Stock != null && this.PackingUOM != null)
                {
                    // The two numbers get separate decimal-place settings read from system data,
                    // which feed the "N<digits>" format strings below.
                    int numDecPacking = SystemData.GetSystemData<int>(base.Session, "PackingDecimalPointInStock", 0);
                    int numDecPackingQty = SystemData.GetSystemData<int>(base.Session, "PackingQtyDecimalPointInStock", 0);
                    return this.Packing.ToString(string.Format("N{0}", numDecPacking)) + " " + this.PackingUOM.UOMCode + " x " + this.PackingQty.ToString(string.Format("N{0}", numDecPackingQty)) + " " + this.Stock.BaseUOM.UOMCode;
                }
                else return "";
            }
        }

        /// <summary>
        /// The save rule requires a value strictly greater than zero, so a zero quantity is
        /// rejected on save as well as a negative one.
        /// </summary>
        private decimal fQty;
        [ImmediatePostData]
        [Appearance("Qty", Criteria = "IsNull(Stock)", Enabled = false)]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(PelriNo.Common.QtyRounding))]
        [ExcelTemplateMember]
        [RuleValueComparison(DefaultContexts.Save, ValueComparisonType.GreaterThan, 0, CustomMessageTemplate = "Negative Qty is not allow.")]
        [DbType("decimal(28,8)")]
        public decimal Qty
        {
            get { return fQty; }
            set
            {
                SetPropertyValue<decimal>(nameof(Qty), ref fQty, value);
            }
        }

        /// <summary>
        /// Stored in the column "Price" and hidden from the UI. It is cleared to zero together with
        /// the stock.
        /// </summary>
        private decimal fPrice;
        [Browsable(false)]
        [Persistent("Price")]
        [Appearance("UnitPrice", Criteria = "IsNull(Stock)", Enabled = false)]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PelriNo.Common.PriceRounding))]
        [ExcelTemplateMember]
        [UnitCostMember]
        [DbType("decimal(28,8)")]
        public decimal UnitPrice
        {
            get { return fPrice; }
            set { SetPropertyValue<decimal>(nameof(UnitPrice), ref fPrice, value); }
        }

        /// <summary>
        /// Declared as UnitPrice × Qty through CurrencyCalculator and stored with two decimals. For
        /// example, a price of 2.5 and a Qty of 36 give 90.00. The net, local and tax-exclusive
        /// amount interface members below all return this same value.
        /// </summary>
        private decimal fAmount;
        [Browsable(false)]
        [UnitCostMember]
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(calculatorType: typeof(CurrencyCalculator), "UnitPrice * Qty")]
        [DbType("decimal(28,2)")]
        public decimal Amount
        {
            get { return fAmount; }
            set { SetPropertyValue<decimal>(nameof(Amount), ref fAmount, value); }
        }        

        /// <summary>
        /// Becomes compulsory once a stock is chosen. The class-level appearance rule locks it
        /// whenever the header has a project.
        /// </summary>
        private Project fProject;
        [Persistent("ProjectId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [SysaVelModule1Member(ModuleValue.ProjectAccounting)]
        [RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(Stock)")]
        public Project Project
        {
            get
            {
                return fProject;
            }
            set
            {
                SetPropertyValue<Project>(nameof(Project), ref fProject, value);
            }
        }

        private CostCentre fCostCentre;
        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [SysaVelModule1Member(ModuleValue.CostCentre)]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set
            {
                SetPropertyValue<CostCentre>(nameof(CostCentre), ref fCostCentre, value);
            }
        }

        /// <summary>
        /// Becomes compulsory once a stock is chosen. Negative-stock checks fall back to the header
        /// location when this is empty.
        /// </summary>
        private StockLocations fStockLocation;
        [XafDisplayName("Location")]
        [Persistent("StockLocationId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectDetailLocation(TargetCriteria = "Not IsNull(Stock)")]
        public StockLocations StockLocation
        {
            get
            {
                return fStockLocation;
            }
            set
            {
                SetPropertyValue<StockLocations>(nameof(StockLocation), ref fStockLocation, value);
            }
        }

        /// <summary>
        /// Ref1 to Ref5 are hidden 50-character reference slots. Nothing in this class reads them.
        /// </summary>
        private string fRef1;
        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref1
        {
            get { return fRef1; }
            set { SetPropertyValue<string>(nameof(Ref1), ref fRef1, value); }
        }

        private string fRef2;
        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref2
        {
            get { return fRef2; }
            set { SetPropertyValue<string>(nameof(Ref2), ref fRef2, value); }
        }

        private string fRef3;
        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref3
        {
            get { return fRef3; }
            set { SetPropertyValue<string>(nameof(Ref3), ref fRef3, value); }
        }

        private string fRef4;
        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref4
        {
            get { return fRef4; }
            set { SetPropertyValue<string>(nameof(Ref4), ref fRef4, value); }
        }

        private string fRef5;
        [Size(50)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Ref5
        {
            get { return fRef5; }
            set { SetPropertyValue<string>(nameof(Ref5), ref fRef5, value); }
        }

        Guid IBaseObject.Id => Id;

        string IDetailBase.Description => Description;

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        string IDetailBase.ReferenceNo => string.Empty;

        StockLocations IMultiLocation.StockLocation { get => StockLocation; set => StockLocation = value; }

        Stocks IStockItemDescription.Stock => Stock;

        string IStockItemDescription.Description => Description;

        /// <summary>
        /// The setter casts with "as", so assigning a master of any other type detaches the line
        /// from its header instead of throwing.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject { get => FinishedGoodsProduce; set => FinishedGoodsProduce = value as FinishedGoodsProduces; }

        decimal ISupportNetAmount.NetAmount => Amount;

        decimal ISupportNetAmount.NetAmountLocal => Amount;

        decimal ISupportAmount.AmountLocal => Amount;

        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmount => Amount;

        decimal ISupportTaxExclusiveAmount.TaxExclusiveAmountLocal => Amount;

        string IReferenceSimple.ReferenceNo => string.Empty;

        /// <summary>
        /// Feeds the UseMasterProject appearance rule and exposes the header's project to the
        /// detail-project interface.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject => FinishedGoodsProduce == null ? null : FinishedGoodsProduce.Project;

        Project IDetailProject.Project { get => Project; set => Project = value; }

        IMasterProject IDetailProject.MasterObject => FinishedGoodsProduce;

        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre => FinishedGoodsProduce == null ? null : FinishedGoodsProduce.CostCentre;

        CostCentre IDetailCostCentre.CostCentre { get => CostCentre; set => CostCentre = value; }

        IMasterCostCentre IDetailCostCentre.MasterObject => FinishedGoodsProduce;

        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation => FinishedGoodsProduce == null ? null : FinishedGoodsProduce.StockLocation;

        StockLocations IDetailLocation.Location { get => StockLocation; set => StockLocation = value; }

        IMasterLocation IDetailLocation.MasterObject => FinishedGoodsProduce;

        /// <summary>
        /// Every line of this document type posts as stock-in, whatever its quantity.
        /// </summary>
        StockPostingType IStockTransactionItem.PostingType => StockPostingType.StockIn;

        IDocBase ISerialNumber.Doc => FinishedGoodsProduce;

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set { SetPropertyValue<StockInOutSerialNoType>(nameof(StockType), ref _StockType, value);  }
        }
        StockInOutSerialNoType _StockType;

        /// <summary>
        /// This is the only serial field marked Delayed, so its text is fetched from storage on
        /// first access rather than with the rest of the line.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Delayed(true)]
        [Appearance("SerialNumber", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.DetailSerialNumber)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumber), value);  }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.DetailSerialNumber)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumberRef1), value);  }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        [SysaVelModule1Member(ModuleValue.DetailSerialNumber)]
        [Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumberRef2), value);  }
        }

        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.DetailSerialNumber)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string SerialNumberRange
        {
            get
            {
                // Expands the stored serial text into its individual numbers through the helper,
                // then joins them with commas. The result is empty when no serial number is
                // stored.
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    List<string> range = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", range);
                }
                else
                    return "";
            }
        }

        [NonPersistent]
        [ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.DetailSerialNumber)]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [XafDisplayName("Serial No")]
        public string SerialNoCol
        {
            // The column only flags whether serials exist. It shows "Yes" when SerialNumber has
            // text, and an empty string otherwise.
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";
                else
                    return "";
            }
            // The getter never reads what this setter writes. It always derives the text from
            // SerialNumber, so a write here only feeds the editor and change tracking.
            set
            {
                SetPropertyValue("SerialNoCol", value);
            }
        }

        /// <summary>
        /// The choice list comes from StockBatchNumberCriteria, and the field is locked unless the
        /// stock uses batch numbers. NonCloneable means a copied line starts without a batch.
        /// </summary>
        private StockBatchNumbers fStockBatchNumber;
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [Appearance("StockBatchNumber", Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False", Enabled = false)]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [NonCloneable]
        [XafDisplayName("Batch No")]
        [SysaVelModule2Member(ModuleValue2.BatchNo)]
        [RuleRequiredField("FinishedGoodsProduceDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get
            {
                return fStockBatchNumber;
            }
            set
            {
                SetPropertyValue<StockBatchNumbers>(nameof(StockBatchNumber), ref fStockBatchNumber, value);
            }
        }

        /// <summary>
        /// The filter is recomputed from the current Stock on every read, so changing the stock
        /// changes the batches offered.
        /// </summary>
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria => StockBatchNumberHelper.GetStockBatchNumberCriteria(base.Session, Stock);

        /// <summary>
        /// This flag is neither persisted nor derived in this class. It starts false on every new
        /// or loaded object, so the required-batch rule fires only after something sets it.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }
        bool _IsBatchNoRequired;

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase IBatchNo.Doc => FinishedGoodsProduce;

        /// <summary>
        /// Uses the header's key as the zoom target, so the line must have a header.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => FinishedGoodsProduce.Id.ToString();

        Stocks IStockBalanceByLocation.Stock => Stock;

        Guid IStockBalanceByLocation.DocumentId
        {
            get
            {
                // Returns Guid.Empty when the header is missing, because a null MasterObject fails
                // the IDocBase test.
                if (MasterObject is IDocBase) return ((IDocBase)MasterObject).Id;
                else return Guid.Empty;
            }
        }

        /// <summary>
        /// These setters route through the normal properties. That means SetStock(null) clears the
        /// dependent fields, and SetQuitity is overwritten if packing changes later.
        /// </summary>
        void IStockBalanceByLocation.SetMaster(IMasterObject master) => MasterObject = master;

        void IStockBalanceByLocation.SetLocation(StockLocations location) => this.StockLocation = location;

        void IStockBalanceByLocation.SetStock(Stocks stock) => Stock = stock;

        void IStockBalanceByLocation.SetQuitity(decimal qty) => Qty = qty;

        void IStockBalanceByLocation.SetUOM(UOMs uom) => UOM = uom;

        protected IMasterObject MasterObject { get => FinishedGoodsProduce; set => FinishedGoodsProduce = value as FinishedGoodsProduces; }

        /// <summary>
        /// The line adds stock, so it reports a negated outflow. A Qty of 5 gives a StockOutQty of
        /// -5.
        /// </summary>
        decimal INegativeStockControlItem.StockOutQty => -this.Qty;

        /// <summary>
        /// Negative-stock checks use the line's own StockLocation, and the header location when the
        /// line has none. The fallback throws if the line has no header.
        /// </summary>
        StockLocations INegativeStockControlItem.StockLocation => this.StockLocation ?? this.FinishedGoodsProduce.StockLocation;

        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 1")]
        public decimal PackingUOM1
        {
            // While the object is live, this returns GetDisplayPacking(1) whenever that differs
            // from the stored field, without writing it back. While loading, saving or
            // invalidated, it returns the stored field. Each live read runs UOM queries against
            // the session.
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    decimal temp = GetDisplayPacking(1);
                    if (temp != fPackingUOM1) return temp;
                }
                return fPackingUOM1;
            }
            set { SetPropertyValue<decimal>(nameof(PackingUOM1), ref fPackingUOM1, value);  }
        }
        private decimal fPackingUOM1;

        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 2")]
        public decimal PackingUOM2
        {
            // Uses the same pattern as PackingUOM1 but reads slot 2, the leftover base units.
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    decimal temp = GetDisplayPacking(2);
                    if (temp != fPackingUOM2) return temp;
                }
                return fPackingUOM2;
            }
            set { SetPropertyValue<decimal>(nameof(PackingUOM2), ref fPackingUOM2, value);  }
        }
        private decimal fPackingUOM2;

        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("Highest UOM Code")]
        public string HighestUOM
        {
            get
            {
                // This is the code of the stock's active UOM with the highest Rate. It is null
                // when the stock has no active UOMs, and the stored value is used while loading,
                // saving or invalidated.
                if (!((IXPInvalidateableObject)this).IsInvalidated && !IsSaving && !IsLoading)
                {
                    var query = base.Session.Query<UOMs>().Where(a => a.Stock == this.Stock && a.IsActive);
                    string temp = query.OrderByDescending(a => a.Rate).Select(a => a.UOMCode).FirstOrDefault();
                    if (temp != fHighestPackingUOM) return temp;
                }
                return fHighestPackingUOM;
            }
            set { SetPropertyValue<string>("HighestPackingUOM", ref fHighestPackingUOM, value);  }
        }
        private string fHighestPackingUOM;

        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.UomPackingDisplay)]
        [XafDisplayName("Packing UOM 1")]
        [NonPersistent]
        public string DisplayPackingUOM1
        {
            get
            {
                // The count is truncated to a whole number before display. A PackingUOM1 of 3 with
                // a highest UOM coded CTN shows "3 CTN", and a zero count shows an empty string.
                if (PackingUOM1 > 0) return ((int)PackingUOM1).ToString() + " " + HighestUOM;
                else return "";
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.UomPackingDisplay)]
        [XafDisplayName("Packing UOM")]
        [NonPersistent]
        public string DisplayPackingUOM2
        {
            get
            {
                // A line without a stock shows no unit after the count.
                if (PackingUOM2 > 0) return ((int)PackingUOM2).ToString() + " " + Stock?.BaseUOM.UOMCode;
                else return "";
            }
        }

        /// <summary>
        /// Slot 1 holds whole packs of the highest-rate active UOM, and slot 2 holds the remaining
        /// base units. When the stock has at most one active UOM, no conversion happens: slot 1 is
        /// 0 and slot 2 is the raw Qty.
        /// </summary>
        private decimal GetDisplayPacking(int PackingUOMNo)
        {
            decimal display;
            display = 0;
            var query = base.Session.Query<UOMs>().Where(a => a.Stock == this.Stock && a.IsActive);
            // Two or more active UOMs are needed before splitting makes sense. With only one, the
            // pack and the base unit are the same.
            if (query.Count() > 1)
            {
                UOMs minorUOM = this.Stock.BaseUOM;
                UOMs majorUOM = query.OrderByDescending(a => a.Rate).FirstOrDefault();

                // Packing breakdown works in base units. Example: Qty 3 in a UOM of rate 12 gives
                // 36 base units; with a highest UOM of rate 10 that is 3 major packs (PackingUOM1)
                // and 6 loose base units (PackingUOM2). Assumes Stock.BaseUOM is set whenever the
                // stock has more than one active UOM; with no UOM chosen both slots show 0.
                if (this.UOM == null) return display;
                decimal minorQty = this.Qty * this.UOM.Rate;
                // The cast truncates toward zero. For example, 36 base units at a major rate of 10
                // gives 3 packs.
                int packingMajor = (int)(minorQty / majorUOM.Rate);
                // Fractions of a base unit are dropped. For example, 36.5 base units with 3 packs
                // of 10 leaves 6.5, which becomes 6.
                int packingMinor = (int)(minorQty - (packingMajor * majorUOM.Rate));
                if (PackingUOMNo == 1) display = packingMajor;
                else display = packingMinor;
            }
            else
            {
                // In the single-UOM case, slot 2 shows Qty as entered, without multiplying by the
                // UOM rate.
                if (PackingUOMNo == 2) display = this.Qty;
            }

            return display;
        }
    }  
}
