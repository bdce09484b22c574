/*
 * Abstract base for stock document lines of the non-account family, holding stock, location,
 * sub-code, quantity, UOM, price, discount text and commission group, with a GLAccount that is
 * only an in-memory value. Class attributes lock and colour fields by the stock's item type and
 * bundle flags and check on save that the UOM belongs to the stock. OnChanged fills note,
 * commission group, tariff code and, for 'D' items, discount when a stock is picked, and resets
 * pricing fields when it is cleared. Lines that TransferHelper is processing skip this Stock
 * handling entirely. Derived classes supply the posting type.
 */
using DevExpress.Xpo;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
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
using System.Runtime.CompilerServices;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Helpers;
using Xpand.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using PelriNo.Interfaces;

namespace PelriNo.BO.Base
{
    // NonPersistent leaves stored members to the derived classes' tables, and
    // ExpandObjectMembers.Never keeps reference members from being expanded into their
    // sub-properties in views. Here Qty, UnitPrice and UOM are all locked for both 'D' and 'T'
    // items, with the same red and blue colouring and bundle rules.
    [NonPersistent]
    [ExpandObjectMembers(ExpandObjectMembers.Never)]
    [Appearance("TaxCode_Disable", AppearanceItemType = "ViewItem", Context = "Any", Criteria = "IsNull(Stock)", TargetItems = "TaxCode", Enabled = false)]
    [Appearance("WTaxCode_Disable", AppearanceItemType = "ViewItem", Context = "Any", Criteria = "IsNull(Stock)", TargetItems = "WTaxCode", Enabled = false)]
    [Appearance("SubtotalAndDiscount_Disabled", AppearanceItemType = "ViewItem", Context = "Any", TargetItems = "Qty;UnitPrice;UOM", Enabled = false,
        Criteria = "Stock.ItemTypeCode = 'D' Or Stock.ItemTypeCode = 'T'")]
    [Appearance("Discount_Red", AppearanceItemType = "ViewItem", Context = "Any", TargetItems = "*", FontColor = "Red",
        Criteria = "Stock.ItemTypeCode = 'D'")]
    [Appearance("Subtotal_Blue", AppearanceItemType = "ViewItem", Context = "Any", TargetItems = "*", FontColor = "Blue",
        Criteria = "Stock.ItemTypeCode = 'T'")]
    
    [Appearance("Bundled_Disabled", AppearanceItemType = "ViewItem", Criteria = "IsBundled = True", Context = "Any", Enabled = false, FontColor="Gray",
        TargetItems = "TaxCode;TaxRate;Discount")]
    [Appearance("SubItem_Disabled", AppearanceItemType = "ViewItem", Criteria = "IsSubItem = True And AllowEditStockBundle = False", Context = "Any", Enabled = false, FontColor = "Gray",
        TargetItems = "Stock;UOM")]
    [Appearance("Bundled_Green", AppearanceItemType = "ViewItem", Criteria = "IsBundled = True", Context = "Any", FontColor = "Green", FontStyle = FontStyle.Bold, TargetItems = "*")]
    [RuleCriteria("NonAccountInventoryDetailBaseObject_UOM", "DefaultContexts.Save", "UOM.Stock = Stock", CustomMessageTemplate = "UOM does not belong to current stock.", TargetCriteria = "Not IsNull(UOM)")]
    [AutoWidth(false)]
    [CopyAlias("StkDocDtl")]
    [UserDefaultValue("StockLocation", "Location")]
    public abstract class NonAccountInventoryDetailBaseObject : DetailBaseObject, IInventoryDetailItem, IStockPostingItem, IBaseObject, IStockTransactionItem, IStockItemDescription
        , PelriNo.Sys.Interfaces.IPosition, IReferenceSimple, IMultiLocation, ISupportProject, ISupportCostCentre, ISupportAmount, ISupportNetAmount, ISupportTaxExclusiveAmount
        , IStockDetailWithUOM, INegativeStockControlItem, IStockReorderLevelControlItem, IStockSubcode, ISupportDiscount
    {
        // XPO creates and loads lines through this session constructor, so derived classes must
        // pass their session on.
        protected NonAccountInventoryDetailBaseObject(Session session) : base(session) { }

        // Only Stock changes get extra handling. Other properties go straight to base.OnChanged.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {

                case "Stock":
                    {
                        // A line held in TransferHelper.ProcessingObjects returns here, before the
                        // loading check and before base.OnChanged, so a stock set during that
                        // processing fills no defaults and runs no base-class change handling.
                        if (TransferHelper.ProcessingObjects.Contains(this)) return;
                        // During loading the stored values must stay as read, so defaulting
                        // applies only to later assignments.
                        if (IsLoading)
                            break;

                        if (Stock != null)
                        {
                            Note = Stock.FurtherDescription;
                            CommissionGroup = Stock.CommissionGroup;
                            TariffCode = Stock.TariffCode;

                            // A 'D' line takes the stock's sales discount when it is a
                            // NonAccountSalesDetailBaseObject and the purchase discount otherwise.
                            if (Stock.ItemTypeCode == "D")
                            {
                                if (this is NonAccountSalesDetailBaseObject)
                                    Discount = Stock.SalesDiscount;
                                else
                                    Discount = Stock.PurchaseDiscount;
                            }
                        }
                        else
                        {
                            // Clearing the stock resets description, qty, price, discount, note
                            // and tariff code, each raising its own change notification. UOM and
                            // IsScaleBarcode keep their values.
                            Description = string.Empty;
                            Qty = 0;
                            UnitPrice = 0;
                            Discount = string.Empty;
                            Note = null;
                            TariffCode = null;
                        }

                        break;
                    }
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }

        // Plain auto-property that is neither stored nor shown. Because it bypasses
        // SetPropertyValue, assigning it raises no change notification.
        [VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
        public GLAccount GLAccount { get; set; }

        //MARK:Numbering
        [XafDisplayName("#")]
        [Size(5)]
        [VisibleInListView(true)]
        public string Numbering
        {
            // Short '#' label of at most 5 characters, shown in list views.
            get { return fNumbering; }
            set { SetPropertyValue(nameof(Numbering), ref fNumbering, value); }
        }
        string fNumbering;


        //MARK:Stock
        [Persistent("StockId")]
        [VisibleInListView(true)]
        [LookupEditorMode(LookupEditorMode.Auto)]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsNull(IsActive, True) = True")]
        [ImmediatePostData]
        public Stocks Stock
        {
            // Auto lookup mode lets the editor choose its own lookup style. ImmediatePostData
            // commits the pick at once so OnChanged and the appearance rules run straight away.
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
                // Filters sub-codes to the current stock's id as a parameter, or returns null,
                // meaning no criteria, while no stock is set.
                if (Stock != null)
                    return CriteriaOperator.Parse("Stock.Id = ?", Stock.Id);
                return null;
            }
        }

        #region VisualBasicProgram - Location Track
        //LocationTrack
        [Persistent("StockLocationId")]
        [VisibleInListView(true)]
        [RuleCompulsorySelectDetailLocation(TargetCriteria = "Not IsNull(Stock)")]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            // The location rule is checked only while a stock is chosen.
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

        //MARK:Qty
        [VisibleInListView(true)]
        [ImmediatePostData]
        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock) || IsScaleBarcode")]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(QtyRounding))]
        [ExcelTemplateMember]
        [ModelDefault("EditMask", "#,###,###,##0.00")]
        public decimal Qty
        {
            // Disabled without a stock or on scale-barcode lines. The mask groups thousands with
            // two decimals, so 1234.5 displays as 1,234.50, and QtyRounding governs stored
            // precision.
            get { return fQty; }
            set { SetPropertyValue("Qty", ref fQty, value); }
        }
        decimal fQty;

        //MARK:UOM
        [VisibleInListView(true)]
        [Persistent("UOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock) || IsScaleBarcode")]
        [RuleRequiredField(TargetCriteria = "Not IsNull(Stock) And IsNullOrEmpty(Stock.ItemTypeCode)")]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            // Lists only active UOMs of this line's stock. It is required only when the stock's
            // ItemTypeCode is empty, and unlike Qty it has no ImmediatePostData, so the choice
            // reaches the object on the editor's normal post.
            get { return fUOM; }
            set { SetPropertyValue("UOM", ref fUOM, value); }
        }
        UOMs fUOM;

        //MARK:UnitPrice
        [VisibleInListView(true)]
        [EditorAlias("PricePropertyEditor")]
        [Appearance("UnitPrice", Enabled = false, Criteria = "IsNull(Stock) || IsScaleBarcode")]
        [Rounding(typeof(PriceRounding))]
        [ExcelTemplateMember]
        public decimal UnitPrice
        {
            // Locked under the same conditions as Qty and rounded through PriceRounding.
            get { return fUnitPrice; }
            set { SetPropertyValue("UnitPrice", ref fUnitPrice, value); }
        }
        decimal fUnitPrice;

        [ToolTip("To give multi-level discount, seperate each level's discount with comman, selecolon, or backslash.\r\nExample: 10%/5%/100")]
        [ModelDefault("EditMask", @"[\/\,\;\%\.0-9]+")]
        [ModelDefault("EditMaskType", "RegEx")]
        [ExcelTemplateMember]
        [Size(20)]
        [VisibleInListView(false)]
        [XafDisplayName("Disc")]
        public string Discount
        {
            // Stored as text up to 20 characters so discount levels can be chained, with the mask
            // limiting input to digits and the separators '/', ',', ';', '%' and '.'.
            get { return fDiscount; }
            set { SetPropertyValue("Discount", ref fDiscount, value); }
        }
        string fDiscount;

        //MARK:Tax Class Value, to determine if the ref item tax class is changed at load
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string TaxClassValueRef
        {
            get { return _TaxClassValueRef; }
            set { SetPropertyValue("TaxClassValueRef", ref _TaxClassValueRef, value); }
        }
        private string _TaxClassValueRef;

        [VisibleInListView(false), VisibleInDetailView(false)]
        [Size(20)]
        public string ItemTypeCode
        {
            // Hidden stored code of up to 20 characters; the criteria on this class read
            // Stock.ItemTypeCode instead.
            get => fItemTypeCode;
            set => SetPropertyValue(nameof(ItemTypeCode), ref fItemTypeCode, value);
        }
        string fItemTypeCode;

        [VisibleInListView(false), VisibleInDetailView(false)]
        [NonPersistent]
        public decimal MinPrice
        {
            get
            {
                // Uses the UOM's minimum sales price, or when that is 0 the stock minimum times
                // the UOM rate, for example 2.50 times 12 gives 30.00. With no UOM the result is
                // 0.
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
            // Delayed makes XPO fetch this reference only on first read, so it is reached through
            // the delayed-property helpers.
            get { return GetDelayedPropertyValue<StockCommissionGroups>("CommissionGroup"); }
            set { SetDelayedPropertyValue<StockCommissionGroups>("CommissionGroup", value); }
        }

        // Concrete line types state how their stock movement posts, and IStockTransactionItem
        // callers see the same value through the explicit member.
        protected abstract StockPostingType PostingType { get; }
        StockPostingType IStockTransactionItem.PostingType => PostingType;

        [Browsable(false), NonPersistent]
        public bool AllowEditStockBundle
        {
            // Read from system data each time, false when unset. It decides whether sub-item lines
            // may change Stock and UOM.
            get { return SystemData.GetSystemData<bool>(Session, "AllowEditStockBundle", false); }
        }

        // Negative-stock and reorder-level checks receive the line's Qty exactly as entered.
        decimal INegativeStockControlItem.StockOutQty => Qty;
        decimal IStockReorderLevelControlItem.StockOutQty => Qty;
    }
}
