/*
 * Shared abstract base for stock document lines, holding the stock item, location, sub-code,
 * quantity, unit of measure, price, discount text, GL account and commission group of one line.
 * Class-level XAF appearance and validation attributes grey out or colour fields according to the
 * chosen stock's item type and the bundle flags, and on save they require a chosen UOM to belong
 * to the chosen stock. Assigning a stock runs OnChanged, which copies the item's further
 * description, commission group, tariff code and, for 'D' items, its default discount onto the
 * line. Clearing the stock resets the pricing fields. Derived classes supply the posting type.
 */
using DevExpress.Xpo;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp;
using DevExpress.Xpo.Metadata;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.BO.Sales;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Common;
using PelriNo.BO.GL;
using PelriNo.Attributes;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Editors;
using PelriNo.ValidationRules;
using XpoBase = DevExpress.Xpo.XPBaseObject;
using System.Runtime.CompilerServices;
using PelriNo.Sys.Attributes;
using PelriNo.Sys;
using PelriNo.Helpers;
using Xpand.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using PelriNo.Interfaces;

namespace PelriNo.BO.Base
{
    // Being NonPersistent, the class gets no table of its own in XPO, and its stored members are
    // mapped into each derived class's table. For 'D' and 'T' items, price and UOM are locked. Qty
    // stays editable for a 'D' item only when its DiscountApplyToQty is true. 'D' lines show red
    // and 'T' lines blue. Bundled lines turn bold green and lock tax and discount, and sub-items
    // lock Stock and UOM unless AllowEditStockBundle is on.
    [NonPersistent]
    [Appearance("TaxCode_Disable", AppearanceItemType = "ViewItem", Context = "Any", Criteria = "IsNull(Stock)", TargetItems = "TaxCode", Enabled = false)]
    [Appearance("WTaxCode_Disable", AppearanceItemType = "ViewItem", Context = "Any", Criteria = "IsNull(Stock)", TargetItems = "WTaxCode", Enabled = false)]
    [Appearance("SubtotalAndDiscount_Disabled", AppearanceItemType = "ViewItem", Context = "Any", TargetItems = "UnitPrice;UOM",
        Criteria = "Stock.ItemTypeCode = 'D' Or Stock.ItemTypeCode = 'T'", Enabled = false)]
    [Appearance("SubtotalAndDiscountQty_Disabled", AppearanceItemType = "ViewItem", Context = "Any", TargetItems = "Qty",
        Criteria = "(Stock.ItemTypeCode = 'D' And Stock.DiscountApplyToQty = False) Or Stock.ItemTypeCode = 'T'", Enabled = false)]
    [Appearance("Discount_Red", AppearanceItemType = "ViewItem", Context = "Any", TargetItems = "*", FontColor = "Red",
        Criteria = "Stock.ItemTypeCode = 'D'")]
    [Appearance("Subtotal_Blue", AppearanceItemType = "ViewItem", Context = "Any", TargetItems = "*", FontColor = "Blue",
        Criteria = "Stock.ItemTypeCode = 'T'")]

    [Appearance("Bundled_Disabled", AppearanceItemType = "ViewItem", Criteria = "IsBundled = True", Context = "Any", Enabled = false, FontColor="Gray",
        TargetItems = "TaxCode;TaxRate;Discount")]
    [Appearance("SubItem_Disabled", AppearanceItemType = "ViewItem", Criteria = "IsSubItem = True And AllowEditStockBundle = False", Context = "Any", Enabled = false, FontColor = "Gray",
        TargetItems = "Stock;UOM")]
    [Appearance("Bundled_Green", AppearanceItemType = "ViewItem", Criteria = "IsBundled = True", Context = "Any", FontColor = "Green", FontStyle = FontStyle.Bold, TargetItems = "*")]
    [RuleCriteria("InventoryDetailBaseObject_UOM", "DefaultContexts.Save", "UOM.Stock = Stock", CustomMessageTemplate = "UOM does not belong to current stock.", TargetCriteria = "Not IsNull(UOM)")]
    [AutoWidth(false)]
    [CopyAlias("StkDocDtl")]
    [UserDefaultValue("StockLocation", "Location")]
    public abstract class InventoryDetailBaseObject : DetailBaseObject, IInventoryDetailItem, IStockPostingItem, IBaseObject, IStockTransactionItem, IStockItemDescription
        , PelriNo.Sys.Interfaces.IPosition, IReferenceSimple, IMultiLocation, ISupportProject, ISupportCostCentre, ISupportAmount, ISupportNetAmount, ISupportTaxExclusiveAmount
        , IStockDetailWithUOM, INegativeStockControlItem, IFurtherDescription, IStockReorderLevelControlItem, ISupportDiscount, IStockSubcode
    {
        // XPO creates and loads lines through this session constructor, so derived classes must
        // pass their session on.
        protected InventoryDetailBaseObject(Session session) : base(session) { }

        // Only Stock changes get extra handling, and every change, including those during loading,
        // still reaches base.OnChanged after the switch.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                
                case "Stock":
                    {
                        // While XPO loads the line from the database, the stored values must win,
                        // so the defaults below apply only to assignments made after loading.
                        if (IsLoading)
                            break;
                        if (Stock != null)
                        {
                            Note = Stock.FurtherDescription;
                            CommissionGroup = Stock.CommissionGroup;
                            TariffCode = Stock.TariffCode;

                            // A 'D' line takes its default discount from the stock: the sales
                            // discount when this line is an AccountSalesDetailBaseObject,
                            // otherwise the purchase discount.
                            if (Stock.ItemTypeCode == "D")
                            {
                                if (this is AccountSalesDetailBaseObject)
                                    Discount = Stock.SalesDiscount;
                                else
                                    Discount = Stock.PurchaseDiscount;
                            }
                        }
                        else
                        {
                            // Clearing the stock empties the line. Each assignment goes through
                            // SetPropertyValue and raises its own change notification, so Qty and
                            // UnitPrice both become 0 and UOM and TariffCode become null.
                            Description = string.Empty;
                            Qty = 0;
                            UnitPrice = 0;
                            Discount = string.Empty;
                            Note = null;
                            UOM = null;
                            TariffCode = null;
                        }
                        // Runs for a new stock and for a cleared one alike, so once the stock is
                        // changed after loading, Qty, UOM and UnitPrice are no longer locked by
                        // the IsScaleBarcode criteria.
                        IsScaleBarcode = false;
                        break;
                    }
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }

        //MARK:Numbering
        [XafDisplayName("#")]
        [Size(5)]
        [ExcelTemplateMember]
        public string Numbering
        {
            // Short label shown in the '#' column, stored with at most 5 characters.
            get { return fNumbering; }
            set { SetPropertyValue(nameof(Numbering), ref fNumbering, value); }
        }
        string fNumbering;


        //MARK:Stock
        [Persistent("StockId")]
        [LookupEditorMode(LookupEditorMode.Search)]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsNull(IsActive, True) = True")]
        public Stocks Stock
        {
            // ImmediatePostData commits the pick at once, so OnChanged fills the line and the
            // appearance rules re-evaluate straight away. The lookup offers only stocks whose
            // IsActive is true or unset.
            get { return fStock; }
            set { SetPropertyValue("Stock", ref fStock, value); }
        }
        Stocks fStock;

        [XafDisplayName("Stk Sub-Code")]
        [Persistent("SubcodeId")]
        [ImmediatePostData]
        public StockSubcodes StockSubcode
        {
            get { return _StockSubcode; }
            set { SetPropertyValue("StockSubcode", ref _StockSubcode, value); }
        }
        StockSubcodes _StockSubcode;

        [Browsable(false), NonPersistent]
        public CriteriaOperator SubcodeCriteria
        {
            get
            {
                // Restricts sub-codes to those whose Stock.Id equals this line's stock, passing
                // the id as a parameter. With no stock it returns null, meaning no criteria.
                if (Stock != null)
                    return CriteriaOperator.Parse("Stock.Id = ?", Stock.Id);
                return null;
            }
        }

        //MARK:ItemTypeCode
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(20)]
        public string ItemTypeCode
        {
            // Hidden stored code of up to 20 characters; the appearance and validation criteria
            // read Stock.ItemTypeCode, not this value.
            get => fItemTypeCode;
            set => SetPropertyValue(nameof(ItemTypeCode), ref fItemTypeCode, value);
        }
        string fItemTypeCode;

        #region VisualBasicProgram - Location Track
        //LocationTrack
        [Persistent("StockLocationId")]
        [RuleCompulsorySelectDetailLocation(TargetCriteria = "Not IsNull(Stock)")]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            // The location rule is checked only while a stock is chosen, so a line without a stock
            // is not held to it.
            get { return fStockLocation; }
            set { SetPropertyValue("StockLocation", ref fStockLocation, value); }
        }
        StockLocations fStockLocation;
        #endregion

        [VisibleInDetailView(false), VisibleInListView(false)]
        public string TaxClassValue
        {
            // Hidden stored string, not shown in either list or detail views.
            get { return _TaxClassValue; }
            set { SetPropertyValue("TaxClassValue", ref _TaxClassValue, value); }
        }
        private string _TaxClassValue;

        //MARK:Tax Class Value, to determine if the ref item tax class is changed at load
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string TaxClassValueRef
        {
            get { return _TaxClassValueRef; }
            set { SetPropertyValue("TaxClassValueRef", ref _TaxClassValueRef, value); }
        }
        private string _TaxClassValueRef;

        //MARK:Qty
        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock) || IsScaleBarcode")]
        [ModelDefault("EditMask", "N2")]
        [ModelDefault("DisplayFormat", "{0:N2}")]
        [EditorAlias("QtyPropertyEditor")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [Rounding(typeof(QtyRounding))]
        public decimal Qty
        {
            // Disabled until a stock is set, and also on scale-barcode lines. ImmediatePostData
            // pushes each edit to the object at once, and QtyRounding governs the stored
            // precision.
            get { return fQty; }
            set { SetPropertyValue(nameof(Qty), ref fQty, value); }
        }
        decimal fQty;

        //MARK:UOM
        [Persistent("UOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock) And IsNullOrEmpty(Stock.ItemTypeCode)")]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock) || IsScaleBarcode")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public UOMs UOM
        {
            // The lookup lists only active UOMs of this line's stock. A UOM is required only when
            // the stock's ItemTypeCode is empty, so 'D' and 'T' lines may leave it blank, while
            // the class-level save rule still rejects a UOM of another stock.
            get { return fUOM; }
            set { SetPropertyValue("UOM", ref fUOM, value); }
        }
        UOMs fUOM;

        //MARK:UnitPrice
        [Appearance("UnitPrice", Enabled = false, Criteria = "IsNull(Stock) || IsScaleBarcode")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [ExcelTemplateMember]
        public decimal UnitPrice
        {
            // Locked with Qty and UOM when there is no stock or the line came from a scale
            // barcode, and rounded through PriceRounding.
            get { return fUnitPrice; }
            set { SetPropertyValue("UnitPrice", ref fUnitPrice, value); }
        }
        decimal fUnitPrice;

        [Size(20)]
        [ToolTip("To give multi-level discount, seperate each level's discount with comman, selecolon, or backslash.\r\nExample: 10%/5%/100")]
        [ModelDefault("EditMask", @"[\/\,\;\%\.0-9]+")]
        [ModelDefault("EditMaskType", "RegEx")]
        [ExcelTemplateMember]
        [XafDisplayName("Disc")]
        public string Discount
        {
            // Kept as text so several discount levels can be chained. The edit mask admits only
            // digits, '/', ',', ';', '%' and '.', and at most 20 characters are stored.
            get { return fDiscount; }
            set { SetPropertyValue("Discount", ref fDiscount, value); }
        }
        string fDiscount;

        //MARK:GLAccount
        [Persistent("GLAccountId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        public GLAccount GLAccount
        {
            // The lookup lists active, non-sub accounts that either have no special account or one
            // whose id is in the fixed set in the criteria.
            get { return fGLAccount; }
            set { SetPropertyValue(nameof(GLAccount), ref fGLAccount, value); }
        }
        GLAccount fGLAccount;

        [VisibleInListView(false), VisibleInDetailView(false)]
        [NonPersistent]
        public decimal MinPrice
        {
            get
            {
                // Prefers the UOM's own minimum sales price. When that is 0, it scales the stock's
                // base minimum by the UOM rate, for example MinPrice 2.50 with Rate 12 gives
                // 30.00. With no UOM the result is 0.
                decimal price = 0;
                if (UOM != null)
                {
                    price = UOM.MinSalesPrice;
                    if (price == 0)
                        price = UOM.Stock.MinPrice * UOM.Rate;
                    return price;
                }
                return price;
            }
        }

        [Persistent("CommissionGroupId")]
        [Delayed]
        [SysaVelModule2Member(ModuleValue2.Cocama)]
        [XafDisplayName("Commission")]
        public StockCommissionGroups CommissionGroup
        {
            // Delayed makes XPO load this reference on first read instead of with the line, which
            // is why access goes through the delayed-property helpers rather than a backing field.
            get { return GetDelayedPropertyValue<StockCommissionGroups>("CommissionGroup"); }
            set { SetDelayedPropertyValue<StockCommissionGroups>("CommissionGroup", value); }
        }

        // Each concrete line type states how its stock movement posts. The explicit interface
        // member forwards to it, so IStockTransactionItem callers see the same value.
        protected abstract StockPostingType PostingType { get; }
        StockPostingType IStockTransactionItem.PostingType => PostingType;

        [Browsable(false), NonPersistent]
        public bool AllowEditStockBundle
        {
            // Read from system data on every access, defaulting to false when unset. The
            // SubItem_Disabled rule uses it to decide whether sub-item lines may change Stock and
            // UOM.
            get { return SystemData.GetSystemData<bool>(Session, "AllowEditStockBundle", false); }
        }

        // Negative-stock and reorder-level checks both receive the line's Qty exactly as entered,
        // with no conversion here.
        decimal INegativeStockControlItem.StockOutQty => Qty;
        decimal IStockReorderLevelControlItem.StockOutQty => Qty;
        // The further description maps onto Note, the same field OnChanged fills from the stock.
        string IFurtherDescription.FurtherDescription { get => this.Note; set => this.Note = value; }
    }

}
