/*
 * Models a stock item as an XPO business object whose own price, UOM code, discount and barcode
 * fields are mirrored into one base row of its UOMsCollection. OnChanged pushes edits of the
 * mirrored fields into an existing base UOM, and OnSaving runs SyncWithBaseUOM to find, promote or
 * create that row before saving items with an empty ItemTypeCode. Last selling and purchase prices
 * are looked up lazily through StockPriceHelper and cached until OnLoaded clears them. The merge
 * interfaces check that two items have matching UOM sets, leave UOM tables out of the merge and
 * recalculate the target's balance. Setting one of the AutoCodeBy flags fills StockCode from the
 * configured code format and a category, group or class code.
 */
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;

using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.BO.Inventory;
using PelriNo.Helpers;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using PelriNo.Sys.Attributes;
using PelriNo.ValueConverters;
using PelriNo.BO.PriceGroup;
using PelriNo.BO.BatchNumber;
using PelriNo.Enums;
using System;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Stock
{
    // Two class-level criteria rules read the private IsValidatedBaseUOM and
    // IsValidatedBatchBaseUOM properties on save. The appearance rules disable the quantity fields
    // when StockControl is off or the reorder strategy is per location, and hide the point labels
    // when the point module is off.
    [SysaVelStarterPackModule]
    [System.ComponentModel.DisplayName("Stock Items")]
    [ImageName("Stocks")]
    [DefaultProperty("StockCode")]
    [FriendlyKeyProperty("StockCode")]
    [NavigationItem("Stocks")]
    [SysaVelModule(ModuleValue.Sales, ModuleValue.Purchase, ModuleValue.Import, ModuleValue.Manager, ModuleValue.Stock)]
    [DefaultClassOptions]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [RuleObjectNotInUse("UOMs;StockUOMLinks;StockBundles;StockSalesPriceHistory;StockPurchasePriceHistory;StockTransactions")]
    [UserDefaultValue("DefaultLocation", "Location")]
    [RuleStockHsnRequired(StockHsnTargetModule.StockItem)]
    [OnlineVideo(typeof(PelriNo.BO.Stock.Stocks))]
    [RuleCriteria("IsValidatedBaseUOM", DefaultContexts.Save, "IsValidatedBaseUOM = True", ResultType = ValidationResultType.Error, CustomMessageTemplate = "Only 1 Base UOM is allowed.")]
    [RuleCriteria("IsValidatedBatchBaseUOM", DefaultContexts.Save, "IsValidatedBatchBaseUOM = True", ResultType = ValidationResultType.Error, CustomMessageTemplate = "Only 1 Batch Base UOM is allowed.")]
    [Appearance("Stocks_StockControl", Enabled = false, Criteria = "StockControl = False", TargetItems = "MinQty;MaxQty;ReorderLevel;ReorderQty;CurrentBalance")]
    [Appearance("Stocks_StockReorderLevelStrategy", Enabled = false, Criteria = "StockReorderLevelStrategy = 'ByLocation'", TargetItems = "MinQty;MaxQty;ReorderLevel;ReorderQty")]
    [Appearance("PointMngt_Appearance", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, Criteria = "IsPointMngtActive = false", TargetItems = "PointMngt_Label1;PointMngt_Label2;PointMngt_Label3")]

    public class Stocks : XPBaseObject, IMergableValidation, IMergable, IMergableWithDetails, IMergableShouldSkip, IMergableUpdateBalance, IUserDefineField , IMasterObject, IFurtherDescription, INotifyMessage, ISupportGroupFooter
    {
        // Criteria strings for lookups: active items that are not bundles.
        public const string STOCK_ACTIVE = "IsActive And IsBundled = False";
        // Active, non-bundle items whose ItemTypeCode is null or empty.
        public const string STOCK_ACTIVE_NOT_DISC_SUB_BUNDLED = "IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') And IsBundled = False";
        // Same as the one above, but bundles are allowed.
        public const string STOCK_ACTIVE_NOT_DISC_SUB = "IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '')";
        // Treats a null IsActive as active; this filter does not look at IsBundled at all.
        public const string STOCK_BUNDLED = "IsNull(IsActive, True) = True";
        // Items whose ItemTypeCode is null or empty, active or not.
        public const string STOCK_NOT_DISC_SUB = "(IsNull(ItemTypeCode) Or ItemTypeCode = '')";

        // Nullable caches for the three computed price properties; null means "not fetched yet"
        // and OnLoaded resets them to null.
        private decimal? _lastSellingPrice;                
        private decimal? _lastPurchasePrice;        
        private decimal? _lastPurchasePriceWithLandingCost;
        // StockCode as it was when the object was loaded, compared by IsStockCodeChanged.
        private string _oldStockCode;
        // Names of this class's properties that OnChanged copies into the base UOM row;
        // UpdateBaseUOM decides which UOM field each one lands in.
        private static string[] baseUOMValues = new string[] { "PurchasePrice", "ListPrice", "UOMCode", "SalesDiscount", "PurchaseDiscount", "MinPrice", "BarCode" };
        // Creates the UOM link object only when none is held yet, so a second call does nothing.
        private void CreateUOMLink()
        {
            if (_StockUOMLink == null)
            {
                _StockUOMLink = new StockUOMLinks(Session);
                _StockUOMLink.Stock = this;
            }
        }        

        public Stocks(Session session)
            : base(session)
        {
        }

        // Returns StockCode, which is null on a new item until a code is entered or generated.
        public override string ToString()
        {
            return StockCode;
        }

        // Sets defaults for a newly created item: a fresh UOM link, the default account preset,
        // active and stock-controlled flags, the working date as creation date, and the default
        // UOM code.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            _StockUOMLink = new StockUOMLinks(Session);
            _StockUOMLink.Stock = this;
            StockAccountPreset = StockAccountPresets.GetDefault(Session);
            CreateUOMLink();
            IsActive = true;
            StockControl = true;
            CreateDate = AppData.WorkingDate;
            SetDefaultUOM();

            // Negative stock is allowed unless the NegativeStockControl system setting holds some
            // other value; with no setting the default Allow is used.
            NegativeStockControl allow = SystemData.GetSystemData<NegativeStockControl>(Session, "NegativeStockControl", NegativeStockControl.Allow);
            AllowNegativeStock = (allow == NegativeStockControl.Allow);
        }        

        // Takes the UOM code from the StockUOMCode system setting and falls back to "UNIT(S)" when
        // that setting is null or empty.
        protected void SetDefaultUOM()
        {
            UOMCode = SystemData.GetSystemData<string>(Session, "StockUOMCode", null);
            if (string.IsNullOrEmpty(UOMCode))
                UOMCode = "UNIT(S)";
        }

        // The base call runs first so the new value is already stored before it is mirrored into
        // the base UOM.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Only fires for the mirrored fields, and only when a base UOM already exists;
            // creating one is left to SyncWithBaseUOM on save.
            if (baseUOMValues.Contains(propertyName))
            {
                UOMs baseUOM = UOMsCollection.Where(o => o.IsBaseUOM).FirstOrDefault();
                if (baseUOM != null)
                    UpdateBaseUOM(baseUOM);
            }
            // Switching batch numbers on also turns the default unsalable period on, but not while
            // the object is loading or saving. Switching it off leaves UseDefaultUnsalablePeriod
            // as it was.
            if (propertyName == "UseBatchNo")
            {
                if (UseBatchNo) 
                    if (!UseDefaultUnsalablePeriod && !IsLoading && !IsSaving)
                        UseDefaultUnsalablePeriod = true;
            }
        }

        // Makes sure exactly one base UOM exists and then copies the item's fields into it. The
        // lookup runs in three steps: a row already flagged as base, then a row whose UOMCode
        // equals the item's, then a new row. Example: with UOMCode "PCS" and rows BOX (rate 12)
        // and PCS (rate 1, not flagged), the PCS row is flagged as base and its rate is forced to
        // 1.
        public void SyncWithBaseUOM()
        {
            // A blank code is replaced first, because the match on UOMCode below and the copy in
            // UpdateBaseUOM both depend on it.
            if (string.IsNullOrWhiteSpace(UOMCode))
            {
                SetDefaultUOM();
            }
            UOMs baseUOM = UOMsCollection.Where(o => o.IsBaseUOM).FirstOrDefault();
            if (baseUOM == null)
            {
                baseUOM = UOMsCollection.Where(o => o.UOMCode == UOMCode).FirstOrDefault();
                if (baseUOM == null)
                {
                    // A new base row always has rate 1 and a fixed placeholder description, and it
                    // is added to this item's collection.
                    baseUOM = new UOMs(Session);
                    baseUOM.Description = "--BASE UOM--";
                    baseUOM.Rate = 1;
                    baseUOM.IsBaseUOM = true;
                    baseUOM.Stock = this;
                    UOMsCollection.Add(baseUOM);
                }
                else
                {
                    baseUOM.Rate = 1;
                    baseUOM.IsBaseUOM = true;
                }
            }
            UpdateBaseUOM(baseUOM);
        }

        // Copies the item's fields onto the given UOM row. ListPrice goes to SalesPrice and
        // MinPrice to MinSalesPrice; the others keep their names. It reads the raw _UOMCode field.
        protected void UpdateBaseUOM(UOMs baseUOM)
        {
            baseUOM.PurchasePrice = PurchasePrice;
            baseUOM.SalesPrice = ListPrice;
            baseUOM.UOMCode = _UOMCode;
            baseUOM.SalesDiscount = SalesDiscount;
            baseUOM.PurchaseDiscount = PurchaseDiscount;
            baseUOM.MinSalesPrice = MinPrice;
            baseUOM.BarCode = BarCode;
        }

        // Runs before the base save so that the base UOM and the bundle rows are written in the
        // same save.
        protected override void OnSaving()
        {
            // Items with an ItemTypeCode, and deleted items, are not synced with a base UOM.
            if (!IsDeleted && string.IsNullOrEmpty(ItemTypeCode))
            {
                SyncWithBaseUOM();
            }
            // Renumbers bundle components 1, 2, 3… in collection order over a ToList snapshot, and
            // forces stock control off for every bundle that has components.
            if (IsBundled && StockBundle.Count > 0)
            {
                int i = 1;
                foreach (StockBundle sb in StockBundle.ToList())
                    sb.Pos = i++;
                StockControl = false; // MUST BE SET TO FALSE FOR BUNDLE TYPE OF ITEM
            }
            base.OnSaving();
        }

        // Deletes the UOM link object together with the stock item, because the link is held in a
        // non-persistent property and not in one of the aggregated associations.
        protected override void OnDeleting()
        {
            if (StockUOMLink != null)
                StockUOMLink.Delete();
            base.OnDeleting();
        }

        // Stores the balance from CurrentBalanceUpdater in the backing field directly, so no
        // OnChanged is raised for CurrentBalance.
        public void UpdateCurrentBalance()
        {
            fCurrentBalance = CurrentBalanceUpdater.UpdateStockBalance(Session, Id);
        }

        // False only when more than one UOM row is flagged as base. With zero or one row in the
        // collection it is always true. The class-level save rule reports the error.
        private bool IsValidatedBaseUOM
        {
            get
            {
                if (UOMsCollection.Count > 1 && UOMsCollection.Where(o => o.IsBaseUOM).ToList().Count > 1)
                    return false;
                else
                    return true;
            }
        }
        // Same check as IsValidatedBaseUOM, but for the batch-base flag.
        private bool IsValidatedBatchBaseUOM
        {
            get
            {
                if (UOMsCollection.Count > 1 && UOMsCollection.Where(o => o.IsBatchBaseUOM).ToList().Count > 1)
                    return false;
                else
                    return true;
            }
        }

        // The warning rule fires when this is false. It is true for new objects and for loaded
        // ones whose StockCode still equals the value seen in OnLoaded, so only an actual change
        // of code on a saved item asks for confirmation.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", TargetCriteria = "IsNew = False", CustomMessageTemplate = "Changing of stock code will result to changes to all the associated transactions. Do you want to proceed?", ResultType = ValidationResultType.Warning)]
        public bool IsStockCodeChanged
        {
            get
            {
                bool changed = Session.IsNewObject(this) || _oldStockCode == StockCode;
                return changed;
            }
        }

        // Looks up the price through StockPriceHelper on first read and caches it. While Id is
        // empty the lookup is skipped and 0 is cached.
        [NonPersistent]
        [VisibleInListView(false)]
        [EditorAlias("PricePropertyEditor")]
        [SellingPriceMember]
        public decimal LastSellingPrice
        {
            get
            {
                // The cache is cleared only in OnLoaded, so a later sale in the same session is
                // not reflected until the object is reloaded.
                if (!_lastSellingPrice.HasValue)
                {
                    decimal price= default(decimal);
                    if (Id != Guid.Empty)
                    {
                        StockPriceHelper.GetLastSellingPrice(Session, this, out price);
                    }
                    _lastSellingPrice = price;
                }
                return _lastSellingPrice.Value;
            }
        }

        // Same lazy, cached lookup as LastSellingPrice, for the last purchase price.
        [NonPersistent]
        [VisibleInListView(false)]
        [UnitCostMember]
        [EditorAlias("PricePropertyEditor")]
        public decimal LastPurchasePrice
        {
            get
            {
                if (!_lastPurchasePrice.HasValue)
                {
                    decimal price = default(decimal);
                    if (Id != Guid.Empty)
                    {
                        StockPriceHelper.GetLastPurchasePrice(Session, this, out price);
                    }
                    _lastPurchasePrice = price;
                }
                return _lastPurchasePrice.Value;
            }
        }

        // Clears all three price caches and records the loaded StockCode, which IsStockCodeChanged
        // compares against later.
        protected override void OnLoaded()
        {
            base.OnLoaded();
            _lastPurchasePrice = null;
            _lastPurchasePriceWithLandingCost = null;
            _lastSellingPrice = null;
            _oldStockCode = StockCode;
        }

        #region "IMergable"

        // Key(true) has the Guid key generated automatically.
        Guid fId;
        [Key(true)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<Guid>("Id", ref fId, value); }
        }
        [NonPersistent]
        [Browsable(false)]
        public bool IsNew
        {
            get { return Session.IsNewObject(this); }
        }

        // Unique index and uniqueness rule on the stock code; NonCloneable keeps a cloned item
        // from copying it.
        string fStockCode;
        // The regex allows letters, digits, space and a listed set of punctuation. Any other
        // character, such as a non-ASCII letter, fails with the alphanumeric message. An empty
        // value passes the regex and is caught by RuleRequiredField.
        [Indexed(Name = "IX_Stocks_StockCode", Unique = true), Size(50), NonCloneable]
        [RuleUniqueValue, RuleRequiredField]
        [DisplayName("Stock #")]
        [ExcelTemplateMember]
        [Appearance("StockCode.Caption.FontColor.Red", AppearanceItemType.ViewItem, "", FontColor = "Red")]
        [RuleRegularExpression(DefaultContexts.Save, @"^[-a-zA-Z0-9.!@?#\" + "\"" + @"$%&:';()*+,/;=[\]^_{|}<>~`\\ ]*$", CustomMessageTemplate = "Only alphanumeric is allowed in StockCode")]
        public string StockCode
        {
            get { return fStockCode; }
            set { SetPropertyValue<string>("StockCode", ref fStockCode, value); }
        }
        // Stored without its own field through GetPropertyValue; it is tagged for country "IN" and
        // is hidden in both views.
        [NonCloneable]
        [ToolTip("Harmonised System of Nomenclature")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Size(20)]
        [XafDisplayName("HSN/SAC")]
        [Country("IN")]
        public string HSN
        {
            get { return GetPropertyValue<string>("HSN"); }
            set { SetPropertyValue<string>("HSN", value); }
        }

        string fStockName;
        [RuleRequiredField]
        [Size(200)]
        [ExcelTemplateMember]
        [Appearance("StockName.Caption.FontColor.Red", AppearanceItemType.ViewItem, "", FontColor = "Red")]
        public string StockName
        {
            get { return fStockName; }
            set { SetPropertyValue<string>("StockName", ref fStockName, value); }
        }
        string fStockName2;
        [VisibleInListView(false)]
        [Size(100)]
        [ExcelTemplateMember]
        public string StockName2
        {
            get { return fStockName2; }
            set { SetPropertyValue<string>("StockName2", ref fStockName2, value); }
        }
        string fDescription;
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(1000)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue<string>("Description", ref fDescription, value); }
        }
        // Category, Class and Group are delayed references, loaded only when first read. The
        // auto-code setters read their code properties.
        [VisibleInListView(false)]
        [Persistent("CategoryId"), Delayed(true)]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectStockCategory]
        public StockCategories Category
        {
            get { return GetDelayedPropertyValue<StockCategories>("Category"); }
            set { SetDelayedPropertyValue<StockCategories>("Category", value); }
        }
        [VisibleInListView(false)]
        [Persistent("ClassId"), Delayed(true)]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectStockClass]
        public StockClasses Class
        {
            get { return GetDelayedPropertyValue<StockClasses>("Class"); }
            set { SetDelayedPropertyValue<StockClasses>("Class", value); }
        }
        [VisibleInListView(false)]
        [Persistent("GroupId"), Delayed(true)]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectStockGroup]
        public StockGroups Group
        {
            get { return GetDelayedPropertyValue<StockGroups>("Group"); }
            set { SetDelayedPropertyValue<StockGroups>("Group", value); }
        }

        [VisibleInListView(false)]
        [Persistent("CommissionGroupId"), Delayed(true)]
        [DataSourceCriteria("IsActive = True")]
        [ExcelTemplateMember]
        [SysaVelModule2Member(ModuleValue2.StockCommission)]
        [XafDisplayName("Commission")]
        public StockCommissionGroups CommissionGroup
        {
            get { return GetDelayedPropertyValue<StockCommissionGroups>("CommissionGroup"); }
            set { SetDelayedPropertyValue<StockCommissionGroups>("CommissionGroup", value); }
        }
        

        // Held only in memory. For a saved item it is looked up on first access; for a new item it
        // is the instance created in AfterConstruction.
        StockUOMLinks _StockUOMLink;
        [Aggregated]
        [VisibleInListView(false)]
        [NonPersistent]
        public StockUOMLinks StockUOMLink
        {
            get
            {
                if (!Session.IsNewObject(this) && _StockUOMLink == null)
                {
                    // The lookup finds the first link whose Stock is this item. If none exists the
                    // field stays null and the search repeats on the next read.
                    _StockUOMLink = Session.FindObject<StockUOMLinks>(new BinaryOperator("Stock", this));
                }
                return _StockUOMLink;
            }
        }

        // The first row flagged IsBaseUOM, or null before SyncWithBaseUOM has run.
        [VisibleInListView(false)]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [NonPersistent]
        public UOMs BaseUOM
        {
            get
            {
                UOMs access = UOMsCollection.Where(o => o.IsBaseUOM).FirstOrDefault();
                return access;
            }
        }

        // Falls back to BaseUOM when no row is flagged as batch base, so it is null only when
        // BaseUOM is also null.
        [VisibleInListView(false)]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [NonPersistent]
        [SysaVelModule2Member(ModuleValue2.StockBatchNumber)]
        public UOMs BatchBaseUOM
        {
            get
            {
                UOMs access = UOMsCollection.Where(o => o.IsBatchBaseUOM).FirstOrDefault();
                if (access == null)
                    access = BaseUOM;
                return access;
            }
        }

        // Stored in the "BaseUOM" column. It is required only for items with no ItemTypeCode, the
        // same items that OnSaving syncs.
        string _UOMCode;
        [Size(20), Persistent("BaseUOM")]
        [VisibleInListView(false)]
        [RuleRequiredField(TargetCriteria = "IsNullOrEmpty(ItemTypeCode)")]
        [DisplayName("UOM #")]
        [ExcelTemplateMember]
        public string UOMCode
        {
            get { return _UOMCode; }
            set { SetPropertyValue("UOMCode", ref _UOMCode, value); }
        }

        // Stored as "ListPrice" but shown as "Sales Price". It is mirrored into the base UOM's
        // SalesPrice.
        decimal _ListPrice;
        [DisplayName("Sales Price")]
        [VisibleInListView(false)]
        [Persistent("ListPrice"), EditorAlias("PricePropertyEditor")]
        [SellingPriceMember]
        [Rounding(typeof(PriceRounding))]
        [ExcelTemplateMember]
        public decimal ListPrice
        {
            get { return _ListPrice; }
            set { SetPropertyValue("ListPrice", ref _ListPrice, value); }
        }
        decimal _PurchasePrice;
        [VisibleInListView(false)]
        [Persistent("PurchasePrice"), EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal PurchasePrice
        {
            get { return _PurchasePrice; }
            set { SetPropertyValue("PurchasePrice", ref _PurchasePrice, value); }
        }
        // Mirrored into the base UOM's MinSalesPrice.
        decimal _MinPrice;
        [VisibleInListView(false)]
        [EditorAlias("PricePropertyEditor")]
        [Persistent("MinPrice"), SellingPriceMember]
        [ExcelTemplateMember]
        public decimal MinPrice
        {
            get { return _MinPrice; }
            set { SetPropertyValue("MinPrice", ref _MinPrice, value); }
        }
        // The discount fields are strings of at most 20 characters and are copied as-is into the
        // base UOM.
        string _SalesDiscount;
        [VisibleInListView(false)]
        [Size(20), Persistent("SalesDiscount")]
        [ExcelTemplateMember]
        public string SalesDiscount
        {
            get { return _SalesDiscount; }
            set { SetPropertyValue("SalesDiscount", ref _SalesDiscount, value); }
        }
        string _PurchaseDiscount;
        [VisibleInListView(false)]
        [Size(20), Persistent("PurchaseDiscount")]
        [ExcelTemplateMember]
        public string PurchaseDiscount
        {
            get { return _PurchaseDiscount; }
            set { SetPropertyValue("PurchaseDiscount", ref _PurchaseDiscount, value); }
        }

        // The merge interfaces identify an item by its StockCode and StockName.
        string IMergable.Code
        {
            get { return StockCode; }
        }

        string IMergable.Name
        {
            get { return StockName; }
        }

        // Rejects a merge into a null target or one with the same code. It also rejects one whose
        // UOM rows differ in count, in UOM codes, or in the rate of a matching code. Example: this
        // item has PCS rate 1 and BOX rate 12, and the target has PCS rate 1 and BOX rate 10; it
        // fails on BOX.
        void IMergableValidation.ValidateMerge(IMergable targetObject)
        {
            Stocks target = (Stocks)targetObject;
            if (targetObject == null || targetObject.Code == this.StockCode)
                throw new UserFriendlyException("Merge item must not be null or same");
            if (!(UOMsCollection.Count == target.UOMsCollection.Count))
                throw new UserFriendlyException("Multi-UOM is not consistent");
            foreach (UOMs uom in UOMsCollection)
            {
                UOMs mUOM = target.UOMsCollection.Where(o => o.UOMCode == uom.UOMCode).FirstOrDefault();
                if (mUOM == null)
                {
                    throw new UserFriendlyException("Multi-UOM is not consistent");
                }
                if (mUOM.Rate != uom.Rate)
                    throw new UserFriendlyException("Multi-UOM is not consistent");
            }
        }

        // The UOM rows are handed to the merge as detail records.
        IList<IMergable> IMergableWithDetails.GetMergeDetails()
        {
            return UOMsCollection.ToList<IMergable>();
        }

        /// <summary>
        ///  Table Name in SQL object that we want to skip, or not merged
        /// </summary>
        bool IMergableShouldSkip.ShouldSkip(string tableName)
        {
            return string.Equals(tableName, "UOMs", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(tableName, "StockUOMLinks", StringComparison.InvariantCultureIgnoreCase);
        }

        // Recalculates the target's balance only when the target is stock-controlled;
        // non-stock-controlled targets are left alone.
        void IMergableUpdateBalance.UpdateCurrentBalance(IMergable targetObject)
        {
            Stocks target = (Stocks)targetObject;
            if (target.StockControl)
                CurrentBalanceUpdater.UpdateStockBalance(Session, target.Id);

        }

        // The merge treats this object as belonging to the Stocks table.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.Stocks };
        }

        #endregion
        // The four quantity fields are disabled when StockControl is off or when the reorder
        // strategy is ByLocation.
        decimal fMinQty;
        [VisibleInListView(false)]
        [EditorAlias("QtyPropertyEditor")]
        [ExcelTemplateMember]
        public decimal MinQty
        {
            get { return fMinQty; }
            set { SetPropertyValue<decimal>("MinQty", ref fMinQty, value); }
        }
        decimal fMaxQty;
        [VisibleInListView(false)]
        [EditorAlias("QtyPropertyEditor")]
        [ExcelTemplateMember]
        public decimal MaxQty
        {
            get { return fMaxQty; }
            set { SetPropertyValue<decimal>("MaxQty", ref fMaxQty, value); }
        }
        decimal fReorderLevel;
        [VisibleInListView(false)]
        [EditorAlias("QtyPropertyEditor")]
        [ExcelTemplateMember]
        public decimal ReorderLevel
        {
            get { return fReorderLevel; }
            set { SetPropertyValue<decimal>("ReorderLevel", ref fReorderLevel, value); }
        }
        decimal fReorderQty;
        [VisibleInListView(false)]
        [EditorAlias("QtyPropertyEditor")]
        [ExcelTemplateMember]
        public decimal ReorderQty
        {
            get { return fReorderQty; }
            set { SetPropertyValue<decimal>("ReorderQty", ref fReorderQty, value); }
        }
        bool fAllowNegativeStock;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public bool AllowNegativeStock
        {
            get { return fAllowNegativeStock; }
            set { SetPropertyValue<bool>("AllowNegativeStock", ref fAllowNegativeStock, value); }
        }
        // Uniqueness is enforced only for non-empty barcodes, so many items may leave it blank.
        // The value is mirrored into the base UOM.
        string fBarCode;
        [VisibleInDetailView(false), VisibleInListView(false)]
        [RuleUniqueValue(TargetCriteria = "Not IsNullOrEmpty(BarCode)")]
        [DisplayName("Barcode")]
        [ExcelTemplateMember]
        public string BarCode
        {
            get { return fBarCode; }
            set { SetPropertyValue<string>("BarCode", ref fBarCode, value); }
        }

        decimal fWeight;
        [VisibleInListView(false)]
        [EditorAlias("WeightPropertyEditor")]
        [ExcelTemplateMember]
        public decimal Weight
        {
            get { return fWeight; }
            set { SetPropertyValue<decimal>("Weight", ref fWeight, value); }
        }
        string fWeightUOM;
        [VisibleInListView(false)]
        [Size(20)]
        [ExcelTemplateMember]
        public string WeightUOM
        {
            get { return fWeightUOM; }
            set { SetPropertyValue<string>("WeightUOM", ref fWeightUOM, value); }
        }
        decimal fVolumn;
        [VisibleInListView(false)]
        [EditorAlias("VolumnPropertyEditor")]
        [ExcelTemplateMember]
        public decimal Volumn
        {
            get { return fVolumn; }
            set { SetPropertyValue<decimal>("Volumn", ref fVolumn, value); }
        }
        string fVolumnUOM;
        [VisibleInListView(false)]
        [Size(20)]
        [ExcelTemplateMember]
        public string VolumnUOM
        {
            get { return fVolumnUOM; }
            set { SetPropertyValue<string>("VolumnUOM", ref fVolumnUOM, value); }
        }
        // The class-level UserDefaultValue attribute names this property for a per-user default
        // location.
        [VisibleInListView(false)]
        [Persistent("DefaultLocationId"), Delayed(true)]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public StockLocations DefaultLocation
        {
            get { return GetDelayedPropertyValue<StockLocations>("DefaultLocation"); }
            set { SetDelayedPropertyValue<StockLocations>("DefaultLocation", value); }
        }

        // Stored as an unlimited-size column through ImageValueConverter, and loaded only when
        // first read.
        [VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited), Delayed(true), ValueConverter(typeof(PelriNo.ValueConverters.ImageValueConverter))]
        [ImageEditor(ListViewImageEditorMode = ImageEditorMode.PictureEdit, DetailViewImageEditorMode = ImageEditorMode.PictureEdit, DetailViewImageEditorFixedHeight = 170, DetailViewImageEditorFixedWidth = 170)]
        [EditorAlias("ImagePropertyEditor")]
        public Image Picture
        {
            get { return GetDelayedPropertyValue<Image>("Picture"); }
            set { SetDelayedPropertyValue<Image>("Picture", value); }
        }

        [VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited), EditorAlias("MemoPropertyEditor"), Delayed(true)]
        [ExcelTemplateMember]
        public string Notes
        {
            get { return GetDelayedPropertyValue<string>("Notes"); }
            set { SetDelayedPropertyValue<string>("Notes", value); }
        }

        // Read-only in the UI and never cloned or serialized. During optimistic-locking merges it
        // is ignored, so a concurrent balance update does not cause a conflict.
        decimal fCurrentBalance;
        [ModelDefault("AllowEdit", "false")]
        [NonCloneable]
        [DisplayName("Balance")]
        [EditorAlias("QtyPropertyEditor")]
        [MergeCollisionBehavior(OptimisticLockingReadMergeBehavior.Ignore)]
        [SerializationStrategy(SerializeStrategy.Never)]
        public decimal CurrentBalance
        {
            get { return fCurrentBalance; }
            set { SetPropertyValue<decimal>("CurrentBalance", ref fCurrentBalance, value); }
        }

        bool fIsActive;
        /// <summary>
        /// Active to allow this item to be used in transactions*
        /// </summary>
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [DisplayName("Active")]
        public bool IsActive
        {
            get { return fIsActive; }
            set { SetPropertyValue<bool>("IsActive", ref fIsActive, value); }
        }

        // Editable only while the non-persistent AllowEditStockBundle flag is true. That flag
        // defaults to false and is not saved.
        bool fIsBundled;
        [VisibleInListView(false)]
        [DisplayName("Bundled")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [Appearance("EnableIsBundled", Enabled = false, Criteria = "AllowEditStockBundle = False")]
        public bool IsBundled
        {
            get { return fIsBundled; }
            set { SetPropertyValue<bool>("IsBundled", ref fIsBundled, value); }
        }

        // Uses the landing-cost lookup only when the LandingCost module is enabled; otherwise it
        // caches the plain last purchase price. The same empty-Id and cache rules as
        // LastPurchasePrice apply.
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DisplayName("Last Purchased Price With Landing Cost")]
        [UnitCostMember]
        [EditorAlias("PricePropertyEditor")]
        public decimal LastPurchasePriceWithLandingCost
        {
            get
            {
                if (!_lastPurchasePriceWithLandingCost.HasValue)
                {
                    decimal price = default(decimal);
                    if (Id != Guid.Empty)
                    {
                        if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.LandingCost))
                            StockPriceHelper.GetLastPurchasePriceWithLandingCost(Session, this, out price);
                        else
                            StockPriceHelper.GetLastPurchasePrice(Session, this, out price);
                    }
                    _lastPurchasePriceWithLandingCost = price;
                }
                return _lastPurchasePriceWithLandingCost.Value;
            }
        }

        // Filled in AfterConstruction with the default preset. It is required only when
        // ItemTypeCode is empty.
        [VisibleInListView(false)]
        [DisplayName("Preset Code")]
        [Persistent("StockAccountPresetId")]
        [RuleRequiredField(TargetCriteria = "IsNullOrEmpty(ItemTypeCode)")]
        [Delayed(true)]
        [Association("StockAccountPreset-Stocks")]
        [ExcelTemplateMember]
        [Appearance("StockAccountPreset.Caption.FontColor.Red", AppearanceItemType.ViewItem, "", FontColor = "Red")]
        public StockAccountPresets StockAccountPreset
        {
            get { return GetDelayedPropertyValue<StockAccountPresets>("StockAccountPreset"); }
            set { SetDelayedPropertyValue<StockAccountPresets>("StockAccountPreset", value); }
        }

        // Set to AppData.WorkingDate at construction instead of the clock time.
        DateTime fCreateDate;
        [VisibleInListView(false)]
        [DisplayName("Created Date")]
        public DateTime CreateDate
        {
            get { return fCreateDate; }
            set { SetPropertyValue<DateTime>("CreateDate", ref fCreateDate, value); }
        }

        // Locked once a saved item has stock transactions; OnSaving also forces it off for bundles
        // that have components.
        bool fStockControl;
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [ImmediatePostData]
        [Appearance("EnableStockControl", "IsNew = false And HasTransaction = true", Enabled = false)]
        public bool StockControl
        {
            get { return fStockControl; }
            set { SetPropertyValue<bool>("StockControl", ref fStockControl, value); }
        }
        string fRemark1;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark1
        {
            get { return fRemark1; }
            set { SetPropertyValue<string>("Remark1", ref fRemark1, value); }
        }
        string fRemark2;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark2
        {
            get { return fRemark2; }
            set { SetPropertyValue<string>("Remark2", ref fRemark2, value); }
        }
        string fRemark3;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark3
        {
            get { return fRemark3; }
            set { SetPropertyValue<string>("Remark3", ref fRemark3, value); }
        }
        string fRemark4;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark4
        {
            get { return fRemark4; }
            set { SetPropertyValue<string>("Remark4", ref fRemark4, value); }
        }
        string fRemark5;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark5
        {
            get { return fRemark5; }
            set { SetPropertyValue<string>("Remark5", ref fRemark5, value); }
        }
        // The attachment collection is created on first access and then reused.
        XPCollection<AttachmentLink> _Files;
        [Aggregated()]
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
        [DisplayName("Input Tax")]
        [VisibleInListView(false)]
        [Persistent("DefaultInputTaxCodeId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsOutputTax = false")]
        [Delayed(true)]
        public TaxCodes DefaultInputTaxCode
        {
            get { return GetDelayedPropertyValue<TaxCodes>("DefaultInputTaxCode"); }
            set { SetDelayedPropertyValue<TaxCodes>("DefaultInputTaxCode", value); }
        }

        [DisplayName("Output Tax")]
        [VisibleInListView(false)]
        [Persistent("DefaultOutputTaxCodeId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsOutputTax = true")]
        [Delayed(true)]
        public TaxCodes DefaultOutputTaxCode
        {
            get { return GetDelayedPropertyValue<TaxCodes>("DefaultOutputTaxCode"); }
            set { SetDelayedPropertyValue<TaxCodes>("DefaultOutputTaxCode", value); }
        }

        // Kept only for old data and hidden; TariffCode holds the value now.
        [Obsolete("Replaced with TariffCode")]
        [Size(12)]
        [XafDisplayName("SST Tariff Code")]
        [Browsable(false)]
        [Delayed(true)]
        [ExcelTemplateMember]
        [Country("MY")]
        public string SSTTariffCode
        {
            get => GetDelayedPropertyValue<string>("SSTTariffCode");
            set => SetDelayedPropertyValue<string>("SSTTariffCode", value);
        }

        TariffCodes _TariffCode;
        [Persistent("TariffCodeId")]
        [DisplayName("SST Tariff Code")]
        [ExcelTemplateMember]
        [Country("MY")]
        [SysaVelMultipleModuleMember(ModuleValue.MalaysiaSST, ModuleValue2.MalaysiaSST)]
        [ImmediatePostData]
        public TariffCodes TariffCode
        {
            get { return _TariffCode; }
            set { SetPropertyValue("TariffCode", ref _TariffCode, value); }
        }

        // Not editable in the UI. A non-empty value skips the base UOM sync on save and makes
        // UOMCode and StockAccountPreset optional.
        string fItemTypeCode;
        [Size(20)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        public string ItemTypeCode
        {
            get { return fItemTypeCode; }
            set { SetPropertyValue<string>("ItemTypeCode", ref fItemTypeCode, value); }
        }

        [EditorAlias("RichTextPopopPropertyEditor")]
        [Size(SizeAttribute.Unlimited)]
        [Delayed(true)]
        [VisibleInListView(false)]
        public string FurtherDescription
        {
            get { return GetDelayedPropertyValue<string>("FurtherDescription"); }
            set { SetDelayedPropertyValue<string>("FurtherDescription", value); }
        }

        [XafDisplayName("Discount Apply To Every Qty")]
        [ExcelTemplateMember]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public bool DiscountApplyToQty
        {
            get => GetPropertyValue<bool>("DiscountApplyToQty");
            set => SetPropertyValue<bool>("DiscountApplyToQty", value);
        }

        // Locked when stock control is off or the item already appears in a stock transaction.
        bool fUseSerialNo;
        [DisplayName("Use Serial No")]
        [ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.StockSerialNoDIPA)]
        [VisibleInListView(false)]
        [Appearance("EnableUseSerialNo", FontColor = "Gray", Enabled = false, Criteria = "StockControl = False Or IsUsedInTransaction = True")]
        public bool UseSerialNo
        {
            get { return fUseSerialNo; }
            set { SetPropertyValue("UseSerialNo", ref fUseSerialNo, value); }
        }

        // Loads at most two transaction rows for this item, without deleted ones, because only
        // whether any exist matters. It runs a query on every read, including each appearance-rule
        // evaluation.
        [NonPersistent]
        [Browsable(false)]
        bool IsUsedInTransaction
        {
            get
            {
                XPClassInfo info = Session.GetClassInfo(typeof(StockTransactions));
                ICollection coll = Session.GetObjects(info, new BinaryOperator("Stock", this), null, 2, false, false);
                if (coll.Count > 0)
                    return true;
                else
                    return false;
            }
        }

        string fSerialNoPrefix;
        [Appearance("EnableSerialNoPrefix", FontColor = "Gray", Enabled = false, Criteria = "UseSerialNo = False")]
        [SysaVelModule1Member(ModuleValue.StockSerialNoDIPA)]
        [VisibleInListView(false)]
        public string SerialNoPrefix
        {
            get { return fSerialNoPrefix; }
            set { SetPropertyValue("SerialNoPrefix", ref fSerialNoPrefix, value); }
        }
        string fSerialNoSuffix;
        [Appearance("EnableSerialNoSuffix", FontColor = "Gray", Enabled = false, Criteria = "UseSerialNo = False")]
        [SysaVelModule1Member(ModuleValue.StockSerialNoDIPA)]
        [VisibleInListView(false)]
        public string SerialNoSuffix
        {
            get { return fSerialNoSuffix; }
            set { SetPropertyValue("SerialNoSuffix", ref fSerialNoSuffix, value); }
        }

        bool fUseBatchNo;
        [DisplayName("Use Batch No")]
        [ImmediatePostData]
        [SysaVelModule2Member(ModuleValue2.StockBatchNumber)]
        [VisibleInListView(false)]
        [Appearance("EnableUseBatchNo", FontColor = "Gray", Enabled = false, Criteria = "StockControl = False Or IsUsedInTransaction = True")]
        public bool UseBatchNo
        {
            get { return fUseBatchNo; }
            set { SetPropertyValue("UseBatchNo", ref fUseBatchNo, value); }
        }

        // Switched on automatically when UseBatchNo is set outside loading and saving; see
        // OnChanged.
        bool fUseDefaultUnsalablePeriod;
        [DisplayName("Use Default Unsalable Period")]
        [ImmediatePostData]
        [Appearance("EnableUseDefaultUnsalablePeriod", FontColor = "Gray", Enabled = false, Criteria = "UseBatchNo = False")]
        [SysaVelModule2Member(ModuleValue2.StockBatchNumber)]
        [VisibleInListView(false)]
        public bool UseDefaultUnsalablePeriod
        {
            get { return fUseDefaultUnsalablePeriod; }
            set { SetPropertyValue("UseDefaultUnsalablePeriod", ref fUseDefaultUnsalablePeriod, value); }
        }

        // Editable only when batch numbers are on and the default period is off.
        int fUnsalablePeriod;
        [DisplayName("Unsalable Period")]
        [Appearance("EnableUnsalablePeriod", FontColor = "Gray", Enabled = false, Criteria = "UseBatchNo = False Or (UseBatchNo = True And UseDefaultUnsalablePeriod = True)")]
        [SysaVelModule2Member(ModuleValue2.StockBatchNumber)]
        [VisibleInListView(false)]        
        public int UnsalablePeriod
        {
            get { return fUnsalablePeriod; }
            set { SetPropertyValue("UnsalablePeriod", ref fUnsalablePeriod, value); }
        }


        // Read from system settings on every access, defaulting to ByStock. When it is ByLocation,
        // the class appearance disables the per-item reorder fields.
        [Browsable(false)]
        public StockReorderLevelStrategy StockReorderLevelStrategy
        {
            get
            {
                return SystemData.GetSystemData<StockReorderLevelStrategy>(Session, "StockReorderLevelStrategy", StockReorderLevelStrategy.ByStock);
            }
        }

        // Runs a SQL query on every read; the StockControl appearance rule depends on it.
        [Browsable(false)]
        public bool HasTransaction
        {
            get { return CheckHasTransaction(); }
        }

        // ExecuteScalar returns the first column of the first row, or null when the query finds no
        // rows, so any matching transaction gives true.
        private bool CheckHasTransaction()
        {
            string sql = "Select Id From StockTransactions Where StockId = @p0";
            object result = Session.ExecuteScalar(sql, new DevExpress.Xpo.DB.QueryParameterCollection(new OperandValue(Id)));
            if (result != null)
            {
                return true;
            }
            else return false;
        }

        // Cached after the first read outside loading and saving. While loading or saving it
        // returns the cached value, which may still be null.
        private string _StockCodeFormat = null;
        [NonPersistent]
        [Browsable(false)]
        public string StockCodeFormat
        {
            get
            {
                if (!IsLoading && !IsSaving)
                    if (_StockCodeFormat == null)
                    {
                        // Uses the AutoGenerateStockCodeFormat setting and falls back to "A-000"
                        // when it is null or blank.
                        _StockCodeFormat = SystemData.GetSystemData<string>(Session, "AutoGenerateStockCodeFormat", null);
                        if (string.IsNullOrWhiteSpace(_StockCodeFormat))
                            _StockCodeFormat = "A-000";
                    }

                return _StockCodeFormat;
            }
        }

        // Setting this to true replaces StockCode with the next code for the current format and
        // category code. The change happens only when a category is set, and setting it to false
        // changes nothing.
        bool _AutoCodeByCategoryCode;
        [NonPersistent]
        [Browsable(false)]
        public bool AutoCodeByCategoryCode
        {
            get { return _AutoCodeByCategoryCode; }
            set
            {
                _AutoCodeByCategoryCode = value;
                if (_AutoCodeByCategoryCode)
                {
                    if (Category != null)
                        StockCode = AutoCodeGenerator.GenerateNextStockCode(Session, StockCodeFormat, Category.CategoryCode);
                }
            }
        }

        // Same as AutoCodeByCategoryCode, but uses the group code.
        bool _AutoCodeByGroupCode;
        [NonPersistent]
        [Browsable(false)]
        public bool AutoCodeByGroupCode
        {
            get { return _AutoCodeByGroupCode; }
            set
            {
                _AutoCodeByGroupCode = value;
                if (_AutoCodeByGroupCode)
                {
                    if (Group != null)
                        StockCode = AutoCodeGenerator.GenerateNextStockCode(Session, StockCodeFormat, Group.GroupCode);
                }
            }
        }

        // Same as AutoCodeByCategoryCode, but uses the class code.
        bool _AutoCodeByClassCode;
        [NonPersistent]
        [Browsable(false)]
        public bool AutoCodeByClassCode
        {
            get { return _AutoCodeByClassCode; }
            set
            {
                _AutoCodeByClassCode = value;
                if (_AutoCodeByClassCode)
                {
                    if (Class != null)
                        StockCode = AutoCodeGenerator.GenerateNextStockCode(Session, StockCodeFormat, Class.ClassCode);
                }
            }
        }

        bool _AllowEditStockBundle;
        [NonPersistent]
        [Browsable(false)]
        public bool AllowEditStockBundle
        {
            get { return _AllowEditStockBundle; }
            set { _AllowEditStockBundle = value;  }
        }
        // Stored with an explicit decimal(28,8) column type.
        decimal _floorPrice;
        [ExcelTemplateMember]
        [Persistent]
        [DbType("decimal(28,8)")]
        [VisibleInListView(false)]
        [EditorAlias("PricePropertyEditor")]
        [SellingPriceMember]
        public decimal FloorPrice
        {
            get { return _floorPrice; }
            set { SetPropertyValue("FloorPrice", ref _floorPrice, value); }
        }

        // A fixed hint shown in red next to the picture; it is not stored.
        [Appearance("PictureNote", FontColor = "Red")]
        public string PictureNote
        {
            get { return "*** Suggest upload picture below or equal 500KB"; }
        }

        string _DisplayInModules;

        // Holds the modules picked in a checked combo box as one varchar(40) string.
        [SysaVelModule3Member(ModuleValue3.StockBinningDIPA)]
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [CheckedComboBoxEditor("Sales", "Purchase", "Stock", "POS")]
        [DbType("varchar(40)")]
        public string DisplayInModules
        {
            get { return _DisplayInModules; }
            set { SetPropertyValue("DisplayInModules", ref _DisplayInModules, value); }
        }

        // Non-persistent, but set through SetPropertyValue, so changes still raise OnChanged.
        int _NoPrint = 0;
        [XafDisplayName("Number Of Print")]
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int NoPrint
        {
            get { return _NoPrint; }
            set { SetPropertyValue("NoPrint", ref _NoPrint, value); }
        }

        decimal _PointMgtQty;
        [SysaVelModule1Member(ModuleValue.POSPointsManagement)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal PointMgtQty
        {
            get { return _PointMgtQty; }
            set { SetPropertyValue("PointMgtQty", ref _PointMgtQty, value); }
        }

        decimal _PointMgtPointsPerQty;
        [SysaVelModule1Member(ModuleValue.POSPointsManagement)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public decimal PointMgtPointsPerQty
        {
            get { return _PointMgtPointsPerQty; }
            set { SetPropertyValue("PointMgtPointsPerQty", ref _PointMgtPointsPerQty, value); }
        }

        // The class appearance hides the point labels when this is false. It is checked every time
        // it is read.
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool IsPointMngtActive
        {
            get
            {
                return SysaVelModuleHelper.IsModuleEnabled(ModuleValue.POSPointsManagement);
            }
        }

        // Each aggregated collection below is owned by the stock item, so XPO deletes its rows
        // together with the item.
        [Aggregated]
        [Association("BatchNumberReferencesStocks", typeof(StockBatchNumbers))]
        [SysaVelModule2Member(ModuleValue2.StockBatchNumber)]
        [NonCloneable]
        [Appearance("HideStockBatchNumbers", Visibility = ViewItemVisibility.Hide)]
        public XPCollection<StockBatchNumbers> StockBatchNumbers
        {
            get { return GetCollection<StockBatchNumbers>("StockBatchNumbers"); }
        }

        // Editable only when IsBundled is on; OnSaving renumbers its Pos values.
        [Aggregated, Association("BundleReferencesStocks", typeof(StockBundle))]
        [Appearance("EnableStockBundle", Enabled = false, Criteria = "IsBundled = False")]
        public XPCollection<StockBundle> StockBundle
        {
            get { return GetCollection<StockBundle>("StockBundle"); }
        }

        // Holds all UOM rows, including the base and batch-base rows found by flag. It is also
        // exposed as the master-detail collection and as the merge details.
        [Aggregated, Association("UOMsReferencesStocks", typeof(UOMs))]
        public XPCollection<UOMs> UOMsCollection
        {
            get { return GetCollection<UOMs>("UOMsCollection"); }
        }
        [Aggregated, Association("StockSalesPriceHistoryReferencesStocks", typeof(StockSalesPriceHistory))]
        [VisibleInDetailView(false)]
        [NonCloneable]
        public XPCollection<StockSalesPriceHistory> StockSalesPriceHistory
        {
            get { return GetCollection<StockSalesPriceHistory>("StockSalesPriceHistory"); }
        }
        [Aggregated, Association("StockPurchasePriceHistoryReferencesStocks", typeof(StockPurchasePriceHistory))]
        [VisibleInDetailView(false)]
        [NonCloneable]
        public XPCollection<StockPurchasePriceHistory> StockPurchasePriceHistory
        {
            get { return GetCollection<StockPurchasePriceHistory>("StockPurchasePriceHistory"); }
        }

        [Aggregated, Association("StockEntriesPriceHistoryReferencesStocks", typeof(StockEntriesPriceHistory))]
        [VisibleInDetailView(false)]
        [NonCloneable]
        public XPCollection<StockEntriesPriceHistory> StockEntriesPriceHistory
        {
            get { return GetCollection<StockEntriesPriceHistory>("StockEntriesPriceHistory"); }
        }

        [Aggregated]
        [Association("Stock-DebtorPricingRules")]
        [DisplayName("Customer Price")]
        [SysaVelModule3Member(ModuleValue3.DebtorPricingRules)]
        public XPCollection<DebtorPricingRules> DebtorPricingRules
        {
            get { return GetCollection<DebtorPricingRules>("DebtorPricingRules"); }
        }

        #region "SP866 Vendor/Debtor-SKU"

        [Aggregated]
        [SysaVelModule2Member(ModuleValue2.VendorSKU | ModuleValue2.MultipleContact)]
        [Association("DebtorItemsReferencesStocks", typeof(DebtorItems))]
        public XPCollection<DebtorItems> DebtorItems
        {
            get { return GetCollection<DebtorItems>("DebtorItems"); }
        }

        [Aggregated]
        [SysaVelModule2Member(ModuleValue2.VendorSKU | ModuleValue2.MultipleContact)]
        [Association("CreditorItemsReferencesStocks", typeof(CreditorItems))]
        public XPCollection<CreditorItems> CreditorItems
        {
            get { return GetCollection<CreditorItems>("CreditorItems"); }
        }
        #endregion SP866 Vendor/Debtor-SKU

        [Aggregated]
        [Association("StockSubcodesReferencesStocks", typeof(StockSubcodes))]
        [SysaVelModule3Member(ModuleValue3.StockSubCode)]
        public XPCollection<StockSubcodes> StockSubcodes
        {
            get { return GetCollection<StockSubcodes>("StockSubcodes"); }
        }

        // The master-object details are the UOM rows, the same list used for merging.
        IList IMasterObject.DetailsCollection
        {
            get { return UOMsCollection; }
        }

        // Shown as a bold red label and kept only in memory.
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
    }
}
