/*
 * Stores a customer pricing rule that pairs a customer target (everyone, one customer, a price
 * group or a customer category) with a stock target (all stocks, one stock, or a stock group,
 * class or category), plus a custom price, discount or margin. OnChanged keeps targets and
 * references in step while editing: picking a reference switches its target, and the target's own
 * branch clears the fields that target does not use. OnSaving then rederives both targets from
 * whichever references remain set. Class-level appearance rules hide unused fields in the detail
 * view, and validation blocks empty rules and reversed date ranges. PricingRuleItem is a
 * non-persistent counterpart holding display-ready values.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.PriceGroup
{
    // Each ApplyTo appearance hides, in the detail view only, the references of the targets not
    // chosen. For example, ApplyToStock = StockGroup hides Stock, UOM, RefPrice, RefCost,
    // CustomPrice, StockCategory and StockClass, so a per-stock custom price can only be entered
    // under a Stock target. The criteria compare against enum member names taken through nameof.
    [SysaVelModuleV3(ModuleValue3.DMS)]
    [SysaVelModule(ModuleValue.TSMS)]
    [NavigationItem("Sales")]
    [VisibleInReports()]
    [ImageName("BO_PriceGroups")]
    [DefaultClassOptions()]
    [ModelDefault("IsCloneable", "True")]
    [Appearance("IsActive_False_Red", FontColor = "Red", Criteria = $"IsActive = False", TargetItems = "*")]
    [Appearance("ApplyToEveryone", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToDebtor = '{nameof(PricingRuleTargetDebtor.Everyone)}'", TargetItems = $"{nameof(PriceGroup)};{nameof(Debtor)};{nameof(DebtorCategory)}")]
    [Appearance("ApplyToPriceGroup", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToDebtor = '{nameof(PricingRuleTargetDebtor.PriceGroup)}'", TargetItems = $"{nameof(Debtor)};{nameof(DebtorCategory)}")]
    [Appearance("ApplyToDebtor", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToDebtor = '{nameof(PricingRuleTargetDebtor.Debtor)}'", TargetItems = $"{nameof(PriceGroup)};{nameof(DebtorCategory)}")]
    [Appearance("ApplyToDebtorCategory", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToDebtor = '{nameof(PricingRuleTargetDebtor.DebtorCategory)}'", TargetItems = $"{nameof(PriceGroup)};{nameof(Debtor)}")]
    [Appearance("ApplyToAllStocks", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToStock = '{nameof(PricingRuleTargetStock.AllStocks)}'", TargetItems = $"{nameof(Stock)};{nameof(UOM)};{nameof(RefPrice)};{nameof(RefCost)};{nameof(CustomPrice)};{nameof(StockGroup)};{nameof(StockCategory)};{nameof(StockClass)}")]
    [Appearance("ApplyToStockCategory", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToStock = '{nameof(PricingRuleTargetStock.StockCategory)}'", TargetItems = $"{nameof(Stock)};{nameof(UOM)};{nameof(RefPrice)};{nameof(RefCost)};{nameof(CustomPrice)};{nameof(StockGroup)};{nameof(StockClass)}")]
    [Appearance("ApplyToStockGroup", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToStock = '{nameof(PricingRuleTargetStock.StockGroup)}'", TargetItems = $"{nameof(Stock)};{nameof(UOM)};{nameof(RefPrice)};{nameof(RefCost)};{nameof(CustomPrice)};{nameof(StockCategory)};{nameof(StockClass)}")]
    [Appearance("ApplyToStockClass", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToStock = '{nameof(PricingRuleTargetStock.StockClass)}'", TargetItems = $"{nameof(Stock)};{nameof(UOM)};{nameof(RefPrice)};{nameof(RefCost)};{nameof(CustomPrice)};{nameof(StockGroup)};{nameof(StockCategory)}")]
    [Appearance("ApplyToStock", Visibility = ViewItemVisibility.Hide, Context = "DetailView", Criteria = $"ApplyToStock = '{nameof(PricingRuleTargetStock.Stock)}'", TargetItems = $"{nameof(StockGroup)};{nameof(StockCategory)};{nameof(StockClass)}")]
    [Appearance("HighlightDebtorInfo", BackColor = "#E2FFE5", TargetItems = $"{nameof(ApplyToDebtor)};{nameof(PriceGroup)};{nameof(Debtor)};{nameof(DebtorCategory)}")]
    [Appearance("HighlightStockInfo", BackColor = "LightYellow", TargetItems = $"{nameof(ApplyToStock)};{nameof(StockGroup)};{nameof(StockClass)};{nameof(StockCategory)};{nameof(Stock)}")]
    [RuleCriteria("ValidDateTo >= ValidDateFrom", TargetCriteria = "Not IsNull(ValidDateFrom) And Not IsNull(ValidDateTo)", CustomMessageTemplate = "Invalid date range.")]
    [DevExpress.ExpressApp.DC.XafDisplayName("Customer Pricing Rules")]
    public class DebtorPricingRules : XPBaseObject, IPricingRule
    {
        private string _Description;
        private PricingType _PriceType;
        private StockClasses _StockClass;
        private StockCategories _StockCategory;
        private StockGroups _StockGroup;
        private DateTime? _ValidDateTo;
        private DateTime? _ValidDateFrom;
        private Currencies _Currency;
        private UOMs _UOM;
        private decimal _MinQty;
        private string _Discount;
        private decimal _CustomPrice;
        private Stocks _Stock;
        private Debtors _Debtor;
        private DebtorCategory _DebtorCategory;
        private PriceGroups _PriceGroup;
        private PricingRuleTargetStock _ApplyToStock;
        // Backs ApplyToDebtor, whose changes are raised under the name "ApplyToCompany"; that is
        // the string OnChanged tests, so the two must stay the same.
        private PricingRuleTargetDebtor _ApplyToCompany;
        private bool _IsActive;
        private Guid fId;

        public DebtorPricingRules(Session session) : base(session) { }
        // Runs only for newly created rules. A new rule starts active, priced in the local
        // currency, and targets everyone and all stocks. Each assignment passes through OnChanged,
        // where the Everyone and AllStocks branches clear references that are still null at this
        // point.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            IsActive = true;
            Currency = Currencies.GetLocalCurrency(Session);
            ApplyToDebtor = PricingRuleTargetDebtor.Everyone;
            ApplyToStock = PricingRuleTargetStock.AllStocks;
        }
        // Rederives both targets from the references actually set. Stock precedence is
        // StockCategory, then StockGroup, StockClass and Stock; debtor precedence is Debtor, then
        // PriceGroup and DebtorCategory. Example: with Debtor and PriceGroup both set, the target
        // becomes Debtor. When that assignment changes the value, the OnChanged branch for the new
        // target clears PriceGroup and DebtorCategory before the base save runs.
        protected override void OnSaving()
        {
            if (StockCategory != null)
                ApplyToStock = PricingRuleTargetStock.StockCategory;
            else if (StockGroup != null)
                ApplyToStock = PricingRuleTargetStock.StockGroup;
            else if (StockClass != null)
                ApplyToStock = PricingRuleTargetStock.StockClass;
            else if (Stock != null)
                ApplyToStock = PricingRuleTargetStock.Stock;
            else
                ApplyToStock = PricingRuleTargetStock.AllStocks;

            if (Debtor != null)
                ApplyToDebtor = PricingRuleTargetDebtor.Debtor;
            else if (PriceGroup != null)
                ApplyToDebtor = PricingRuleTargetDebtor.PriceGroup;
            else if (DebtorCategory != null)
                ApplyToDebtor = PricingRuleTargetDebtor.DebtorCategory;
            else
                ApplyToDebtor = PricingRuleTargetDebtor.Everyone;

            base.OnSaving();
        }
        // One assignment can cascade. Setting Stock switches ApplyToStock to Stock, whose branch
        // clears StockGroup, StockClass and StockCategory; UOM then becomes the stock's base UOM.
        // Cascades end because the nulls they assign fall into branches that act only on non-null
        // values, and SetPropertyValue raises no change when the value is already equal.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // This literal matches the change name used by the ApplyToDebtor setter, not the
            // property's own name.
            if (propertyName == "ApplyToCompany")
            {
                // Everyone clears all three debtor references; each other target clears the two
                // references it does not use.
                if (ApplyToDebtor == PricingRuleTargetDebtor.Everyone)
                {
                    Debtor = null;
                    DebtorCategory = null;
                    PriceGroup = null;
                }
                else if (ApplyToDebtor == PricingRuleTargetDebtor.Debtor)
                {
                    DebtorCategory = null;
                    PriceGroup = null;
                }
                else if (ApplyToDebtor == PricingRuleTargetDebtor.PriceGroup)
                {
                    Debtor = null;
                    DebtorCategory = null;
                }
                else if (ApplyToDebtor == PricingRuleTargetDebtor.DebtorCategory)
                {
                    Debtor = null;
                    PriceGroup = null;
                }
            }
            else if (propertyName == nameof(ApplyToStock))
            {
                // AllStocks clears Stock, UOM and CustomPrice but does not touch group, class or
                // category; if one of those is still set, OnSaving picks its target instead.
                if (ApplyToStock == PricingRuleTargetStock.AllStocks)
                {
                    Stock = null;
                    UOM = null;
                    // Zero passes through the CustomPrice branch without changing PriceType.
                    CustomPrice = 0;
                }
                else if (ApplyToStock == PricingRuleTargetStock.Stock)
                {
                    // A Stock target keeps Stock, UOM and CustomPrice and drops only the grouping
                    // references.
                    StockGroup = null;
                    StockClass = null;
                    StockCategory = null;
                }
                else if (ApplyToStock == PricingRuleTargetStock.StockCategory)
                {
                    // Grouping targets drop every per-stock field and the other two groupings.
                    Stock = null;
                    UOM = null;
                    CustomPrice = 0;
                    StockClass = null;
                    StockGroup = null;
                }
                else if (ApplyToStock == PricingRuleTargetStock.StockClass)
                {
                    Stock = null;
                    UOM = null;
                    CustomPrice = 0;
                    StockCategory = null;
                    StockGroup = null;
                }
                else if (ApplyToStock == PricingRuleTargetStock.StockGroup)
                {
                    Stock = null;
                    UOM = null;
                    CustomPrice = 0;
                    StockClass = null;
                    StockCategory = null;
                }
            }
            else if (propertyName == nameof(PriceGroup))
            {
                // Only a non-null pick switches the target. Clearing PriceGroup leaves
                // ApplyToDebtor unchanged until OnSaving rederives it.
                if (PriceGroup != null && ApplyToDebtor != PricingRuleTargetDebtor.PriceGroup)
                    ApplyToDebtor = PricingRuleTargetDebtor.PriceGroup;
            }
            else if (propertyName == nameof(DebtorCategory))
            {
                if (DebtorCategory != null && ApplyToDebtor != PricingRuleTargetDebtor.DebtorCategory)
                    ApplyToDebtor = PricingRuleTargetDebtor.DebtorCategory;
            }
            else if (propertyName == nameof(Debtor))
            {
                if (Debtor != null)
                {
                    if (ApplyToDebtor != PricingRuleTargetDebtor.Debtor)
                        ApplyToDebtor = PricingRuleTargetDebtor.Debtor;

                    // The rule's currency follows the customer's currency, and the Currency field
                    // is disabled while a customer is set. Removing the customer falls back to the
                    // local currency.
                    Currency = Debtor.Currency;
                }
                else
                {
                    Currency = Currencies.GetLocalCurrency(Session);
                }
            }
            else if (propertyName == nameof(StockGroup))
            {
                if (StockGroup != null)
                {
                    // No equality check is needed here, because assigning the current target again
                    // raises no change.
                    ApplyToStock = PricingRuleTargetStock.StockGroup;
                }
            }
            else if (propertyName == nameof(StockClass))
            {
                if (StockClass != null)
                {
                    ApplyToStock = PricingRuleTargetStock.StockClass;
                }
            }
            else if (propertyName == nameof(StockCategory))
            {
                if (StockCategory != null)
                {
                    ApplyToStock = PricingRuleTargetStock.StockCategory;
                }
            }
            else if (propertyName == nameof(Stock))
            {
                if (Stock != null)
                {
                    // The target switch runs first, so its branch clears the groupings before the
                    // UOM is set.
                    if (ApplyToStock != PricingRuleTargetStock.Stock)
                        ApplyToStock = PricingRuleTargetStock.Stock;
                    // The unit defaults to the stock's base UOM; the UOM picker offers only active
                    // UOMs of this stock.
                    UOM = Stock.BaseUOM;
                }
                else
                {
                    // UOM and custom price both depend on the stock, so they are dropped with it.
                    UOM = null;
                    CustomPrice = 0;
                }
            }
            else if (propertyName == nameof(CustomPrice))
            {
                // A non-zero price forces PriceType to Custom, whose branch then does nothing.
                // Zero leaves PriceType alone, so the two branches cannot loop.
                if (CustomPrice != 0)
                    PriceType = PricingType.Custom;
            }
            else if (propertyName == nameof(PriceType))
            {
                // Switching to any non-custom price type discards the entered custom amount.
                if (PriceType != PricingType.Custom)
                    CustomPrice = 0;
            }
        }
        // With Key(true), XPO generates the Guid for new objects.
        [Key(true)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [PelriNo.Sys.Attributes.SerializationKey]
        public Guid Id { get => fId; set => SetPropertyValue(nameof(Id), ref fId, value); }
        // ImmediatePostData posts each change at once, so OnChanged clears fields and the hide
        // rules update while editing.
        [ImmediatePostData()]
        [VisibleInListView(false)]
        public PricingRuleTargetDebtor ApplyToDebtor { get => _ApplyToCompany; set => SetPropertyValue("ApplyToCompany", ref _ApplyToCompany, value); }
        [ExcelTemplateMember()]
        [Association("PriceGroup-DebtorPricingRules")]
        [VisibleInDetailView(true)]
        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.TSMS)]
        [ColumnFixedStyle(ColumnFixedStyle.Left)]
        public PriceGroups PriceGroup { get => _PriceGroup; set => SetPropertyValue(nameof(PriceGroup), ref _PriceGroup, value); }
        [ExcelTemplateMember()]
        [Association("Debtor-DebtorPricingRules")]
        [DisplayName("Customer")]
        [ColumnFixedStyle(ColumnFixedStyle.Left)]
        public Debtors Debtor { get => _Debtor; set => SetPropertyValue(nameof(Debtor), ref _Debtor, value); }
        [ExcelTemplateMember()]
        [ColumnFixedStyle(ColumnFixedStyle.Left)]
        [VisibleInDetailView(true)]
        [DisplayName("Category")]
        public DebtorCategory DebtorCategory { get => _DebtorCategory; set => SetPropertyValue(nameof(DebtorCategory), ref _DebtorCategory, value); }
        [ImmediatePostData()]
        [VisibleInListView(false)]
        public PricingRuleTargetStock ApplyToStock { get => _ApplyToStock; set => SetPropertyValue(nameof(ApplyToStock), ref _ApplyToStock, value); }
        [ExcelTemplateMember()]
        [ColumnFixedStyle(ColumnFixedStyle.Left)]
        public StockCategories StockCategory { get => _StockCategory; set => SetPropertyValue(nameof(StockCategory), ref _StockCategory, value); }
        [ExcelTemplateMember()]
        [ColumnFixedStyle(ColumnFixedStyle.Left)]
        public StockGroups StockGroup { get => _StockGroup; set => SetPropertyValue(nameof(StockGroup), ref _StockGroup, value); }
        [ExcelTemplateMember()]
        [ColumnFixedStyle(ColumnFixedStyle.Left)]
        public StockClasses StockClass { get => _StockClass; set => SetPropertyValue(nameof(StockClass), ref _StockClass, value); }
        // Only stocks with a null or empty ItemTypeCode are offered. An immediate post runs the
        // OnChanged cascade so UOM and visibility update straight away.
        [ExcelTemplateMember()]
        [DevExpress.Xpo.Association("Stock-DebtorPricingRules")]
        [ImmediatePostData()]
        [DataSourceCriteria("IsNullOrEmpty(ItemTypeCode)")]
        [ColumnFixedStyle(ColumnFixedStyle.Left)]
        public Stocks Stock { get => _Stock; set => SetPropertyValue(nameof(Stock), ref _Stock, value); }
        // The UOM stays disabled until a stock is chosen, and the list is limited to active UOMs
        // belonging to this rule's stock.
        [ExcelTemplateMember()]
        [Appearance("UOM_StockIsNull", Enabled = false, Criteria = "IsNull(Stock)")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        public UOMs UOM { get => _UOM; set => SetPropertyValue(nameof(UOM), ref _UOM, value); }
        // Read-only reference value taken from the selected UOM. GetStandardPrice receives the
        // currency's DefaultSalesRate, or 1 when no currency is set, and the result is 0 when no
        // UOM is chosen.
        [EditorAlias("PricePropertyEditor")]
        [SellingPriceMember]
        public decimal RefPrice
        {
            get
            {
                if (UOM != null)
                {
                    return UOM.GetStandardPrice(Currency == null ? 1 : Currency.DefaultSalesRate);
                }
                return 0;
            }
        }
        // Same pattern as RefPrice, but using GetStandardCost and the currency's
        // DefaultPurchaseRate.
        [EditorAlias("PricePropertyEditor")]
        [UnitCostMember]
        public decimal RefCost
        {
            get
            {
                if (UOM != null)
                {
                    return UOM.GetStandardCost(Currency == null ? 1 : Currency.DefaultPurchaseRate);
                }
                return 0;
            }
        }

        [VisibleInListView(false)]
        [ImmediatePostData()]
        public PricingType PriceType { get => _PriceType; set => SetPropertyValue(nameof(PriceType), ref _PriceType, value); }
        // Editable only when Stock and UOM are set, PriceType is Custom and MarginRate is zero.
        [EditorAlias("PricePropertyEditor")]
        [Appearance("CustomPrice_Disabled", Enabled = false, Criteria = "IsNull(Stock) Or IsNull(UOM) Or PriceType != 'Custom' Or (Not IsNull(MarginRate) And MarginRate != 0)")]
        [ExcelTemplateMember()]
        public decimal CustomPrice { get => _CustomPrice; set => SetPropertyValue(nameof(CustomPrice), ref _CustomPrice, value); }
        // The edit mask accepts only digits, '/', ',', ';', '%' and '.', one or more characters.
        // The field is disabled while a non-zero MarginRate is set.
        [ExcelTemplateMember()]
        [ModelDefault("EditMask", "[\\/\\,\\;\\%\\.0-9]+")]
        [ModelDefault("EditMaskType", "RegEx")]
        [ToolTip("To give multi-level discount, seperate each level's discount with comman, selecolon, or backslash.\r\nExample: 10%/5%/100")]
        [Appearance("Discount_Disabled", Enabled = false, Criteria = "Not IsNull(MarginRate) And MarginRate != 0")]
        public string Discount { get => _Discount; set => SetPropertyValue(nameof(Discount), ref _Discount, value); }
        // The value lives in XPO's own property storage rather than a field. The "P" format shows
        // 0.15 as 15%. A non-zero value disables both Discount and CustomPrice.
        [ExcelTemplateMember()]
        [DevExpress.ExpressApp.DC.XafDisplayName("Margin By %")]
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [EditorAlias("PercentagePropertyEditor")]
        [ToolTip("System will calculate Unit Price as (Item Last Purchase Price x Margin By %)")]
        public decimal MarginRate { get => GetPropertyValue<decimal>(nameof(MarginRate)); set => SetPropertyValue(nameof(MarginRate), value); }
        // The field is locked while a customer is set, because OnChanged copies the customer's
        // currency into it.
        [ExcelTemplateMember()]
        [Appearance("Currency_Disabled", Enabled = false, Criteria = "Not IsNull(Debtor)")]
        public Currencies Currency { get => _Currency; set => SetPropertyValue(nameof(Currency), ref _Currency, value); }
        [EditorAlias("QtyPropertyEditor")]
        [ExcelTemplateMember()]
        public decimal MinQty { get => _MinQty; set => SetPropertyValue(nameof(MinQty), ref _MinQty, value); }
        // Both dates are stored date-only and locked while the rule is inactive. The class-level
        // date rule compares them only when both are present, so either end may be open and equal
        // dates pass.
        [Appearance("IsActive_False_ValidDateFrom", Enabled = false, Criteria = "IsActive = False")]
        [ExcelTemplateMember()]
        [DbType("Date")]
        [DisplayName("From")]
        public DateTime? ValidDateFrom { get => _ValidDateFrom; set => SetPropertyValue(nameof(ValidDateFrom), ref _ValidDateFrom, value); }
        [Appearance("IsActive_False_ValidDateTo", Enabled = false, Criteria = "IsActive = False")]
        [ExcelTemplateMember()]
        [DbType("Date")]
        [DisplayName("To")]
        public DateTime? ValidDateTo { get => _ValidDateTo; set => SetPropertyValue(nameof(ValidDateTo), ref _ValidDateTo, value); }
        [VisibleInListView(false)]
        [ExcelTemplateMember()]
        public string Description { get => _Description; set => SetPropertyValue(nameof(Description), ref _Description, value); }

        // Posting immediately lets the red font and the date locks react as soon as the box is
        // toggled.
        [XafDisplayName("Active")]
        [ImmediatePostData]
        public bool IsActive { get => _IsActive; set => SetPropertyValue(nameof(IsActive), ref _IsActive, value); }
        // With InvertResult, the Save rule fails when this returns true: CustomPrice is 0,
        // Discount is null or empty and MarginRate is 0. Example: CustomPrice 0, Discount "10%",
        // MarginRate 0 gives false, so the rule passes. The value is computed, not stored.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "Either Price or Discount or Margin Rate cannot be empty", InvertResult = true)]
        public bool IsEmptyPriceRule
        {
            get { return CustomPrice == 0 && string.IsNullOrEmpty(Discount) && MarginRate == 0; }
        }

    }
    /// <summary>
    /// Non-persistent counterpart of a pricing rule carrying values ready for display; Priority is
    /// kept but hidden.
    /// </summary>
    [DomainComponent()]
    [ProcessCurrentObject(false)]
    public class PricingRuleItem : IPricingRule
    {
        [VisibleInListView(false)]
        public PricingRuleTargetDebtor ApplyToDebtor { get; set; }
        [VisibleInListView(false)]
        public PricingRuleTargetStock ApplyToStock { get; set; }
        [Browsable(false)]
        public int Priority { get; set; }
        public string Description { get; set; }
        public UOMs UOM { get; set; }
        public decimal MinQty { get; set; }
        /// <summary>
        /// Shows the custom amount via decimal.ToString when PriceType is Custom, otherwise the
        /// caption of the price type. For example, Custom with 12.5 shows "12.5" in the current
        /// culture.
        /// </summary>
        public string Price => PriceType == PricingType.Custom ? CustomPrice.ToString() : CaptionHelper.GetDisplayText(PriceType);
        public string Discount { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        [Browsable(false)]
        public PricingType PriceType { get; set; }
        [Browsable(false)]
        public decimal CustomPrice { get; set; }
        public decimal MarginRate { get; set; }
    }
}
