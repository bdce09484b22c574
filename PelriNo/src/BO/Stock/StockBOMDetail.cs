/*
 * Models one component line of a bill of materials: the item, its unit, the quantity per batch,
 * three cost figures and a stock location. Each line belongs to a StockBOM through an association.
 * When the item changes, the location is reset to the item's default, and when a cost or quantity
 * field changes, the parent BOM is told to refresh its total cost. Loads and saves skip both
 * reactions.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Attributes;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Stock
{
    [ProcessCurrentObject(false)]
    [ImportCompoundKey("Stock.StockCode=@Stock;BOM.Stock.StockCode=@BOMStock;BOM.BOMCode=@BOMCode;Pos")]
    [ShowInReportKey("Id")]
    [MasterMember("BOM")]
    [RuleStockHsnRequired(StockHsnTargetModule.StocksModule)]
    public class StockBOMDetail : XPBaseObject, IPosition, IMasterDetailObject, IStockTransactionItem, IStockItemDescription, IStockDetailWithUOM
    {
        /// <summary>
        /// Names of the properties whose change affects the BOM's total cost, joined into one
        /// comma-separated string. OnChanged tests membership with a substring search on this text,
        /// not by splitting it.
        /// </summary>
        private const string costingProperties = nameof(StockBOMDetail.BOM) + "," +
                                                 nameof(StockBOMDetail.OverheadCost) + "," +
                                                 nameof(StockBOMDetail.LabourCost) + "," +
                                                 nameof(StockBOMDetail.Qty) + "," +
                                                 nameof(StockBOMDetail.UnitCost);

        Guid fId;
        StockBOM fBOMId;
        Stocks fStock;
        string fDescription;
        UOMs fUOM;
        decimal fQty;
        decimal fUnitCost;
        decimal fLabourCost;
        decimal fOverheadCost;
        StockLocations fStockLocation;
        string fItemTypeCode;
        int fPos;

        public StockBOMDetail(Session session)
            : base(session)
        { }

        /// <summary>
        /// New lines start with a quantity of one, and XPO calls this only for newly created
        /// objects. No BOM is assigned yet, so OnChanged raises no cost notification for this
        /// assignment.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Qty = decimal.One;
        }

        #region Members
        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }
        [Association("BOMDetailsReferencesBOMs"), Persistent("BOMId"), RuleRequiredField]
        [VisibleInDetailView(false)]
        public StockBOM BOM
        {
            get { return fBOMId; }
            set { SetPropertyValue("BOM", ref fBOMId, value); }
        }
        /// <summary>
        /// Derived from the parent BOM and stored with the row; it is null while no BOM is set.
        /// </summary>
        [Persistent]
        [Size(200), VisibleInListView(false)]
        [ExcelTemplateMember]
        public string BOMCode { get { return BOM?.BOMCode; } }

        [Persistent("StockId")]
        [RuleRequiredField("Required_BOMDetail.Stock", DefaultContexts.Save)]
        [DataSourceCriteria("IsActive And (IsNull(ItemTypeCode) Or ItemTypeCode = '') And IsBundled = False")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get { return fStock; }
            set
            {
                SetPropertyValue("Stock", ref fStock, value);
                // Clearing the item resets the description, quantity, costs and unit. Loads and
                // saves are excluded so that stored values are not wiped while records are read or
                // written.
                if (!IsLoading && !IsSaving)
                {
                    if (value == null)
                    {
                        Description = string.Empty;
                        Qty = decimal.Zero;
                        UnitCost = decimal.Zero;
                        LabourCost = decimal.Zero;
                        OverheadCost = decimal.Zero;
                        UOM = null;
                    }
                }
            }
        }
        [Size(250)]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }
        [Persistent("UOMId")]
        [RuleRequiredField("Required_BOMDetail.UOM", DefaultContexts.Save)]
        [Appearance("UOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public UOMs UOM
        {
            get { return fUOM; }
            set { SetPropertyValue("UOM", ref fUOM, value); }
        }
        [Appearance("Qty", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("QtyPropertyEditor")]
        [Rounding(typeof(PelriNo.Common.QtyRounding))]
        [ExcelTemplateMember]
        public decimal Qty
        {
            get { return fQty; }
            set { SetPropertyValue("Qty", ref fQty, value); }
        }
        [Appearance("UnitCost", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PelriNo.Common.PriceRounding))]
        [UnitCostMember]
        [ExcelTemplateMember]
        public decimal UnitCost
        {
            get { return fUnitCost; }
            set { SetPropertyValue("UnitCost", ref fUnitCost, value); }
        }
        [Appearance("LabourCost", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PelriNo.Common.PriceRounding))]
        [ExcelTemplateMember]
        public decimal LabourCost
        {
            get { return fLabourCost; }
            set { SetPropertyValue("LabourCost", ref fLabourCost, value); }
        }
        [Appearance("OverheadCost", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PelriNo.Common.PriceRounding))]
        [ExcelTemplateMember]
        public decimal OverheadCost
        {
            get { return fOverheadCost; }
            set { SetPropertyValue("OverheadCost", ref fOverheadCost, value); }
        }
        [DevExpress.Xpo.DisplayName("Location"), Persistent("StockLocationId")]
        [ExcelTemplateMember]
        public StockLocations StockLocation
        {
            get { return fStockLocation; }
            set { SetPropertyValue("StockLocation", ref fStockLocation, value); }
        }
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string ItemTypeCode
        {
            get { return fItemTypeCode; }
            set { SetPropertyValue("ItemTypeCode", ref fItemTypeCode, value); }
        }
        /// <summary>
        /// The explicit interface members map the transaction's unit price onto UnitCost, so
        /// reading or setting it through IStockTransactionItem works on the same field.
        /// </summary>
        decimal IStockTransactionItem.UnitPrice
        {
            get { return UnitCost; }
            set { UnitCost = value; }
        }
        #endregion
        /// <summary>
        /// Sets the location to the item's default, or to null when no item is set, and raises the
        /// change notification explicitly so bound views refresh.
        /// </summary>
        public void GetLocationFromStock()
        {
            StockLocation = Stock?.DefaultLocation;
            RaisePropertyChangedEvent("StockLocation");
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Every change of Stock, except one made during loading, resets the location to the
            // item's default.
            if (propertyName == nameof(Stock) && !IsLoading)
            {
                GetLocationFromStock();
            }
            base.OnChanged(propertyName, oldValue, newValue);
            // Location handling above runs even while saving, but the cost notification below is
            // skipped during both save and load.
            if (IsSaving || IsLoading) return;
            // Only changes listed in costingProperties reach the parent. A change of the item or
            // unit does not notify the BOM directly, although clearing the item does, because it
            // resets Qty and the costs through their own setters.
            if (BOM != null && costingProperties.Contains(propertyName))
            {
                BOM.RaiseTotalCostChanged();
            }
        }
        #region IPosition Members
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get { return fPos; }
            set { SetPropertyValue("Pos", ref fPos, value); }
        }
        #endregion

        #region IMasterDetailObject Members
        /// <summary>
        /// A master that is not a StockBOM becomes null through the as-cast, detaching the line
        /// from any BOM.
        /// </summary>
        IMasterObject IMasterDetailObject.MasterObject
        {
            get { return this.BOM; }
            set { this.BOM = value as StockBOM; }
        }
        #endregion

        #region IStockTransactionInterface Members
        Stocks IStockTransactionItem.Stock
        {
            get { return this.Stock; }
        }
        /// <summary>
        /// Template lines never post stock themselves, so they always report no posting type.
        /// </summary>
        PelriNo.Common.StockPostingType IStockTransactionItem.PostingType
        {
            get { return PelriNo.Common.StockPostingType.None; }
        }
        #endregion

        #region IStockDetailWithUOM Members
        /// <summary>
        /// Exposes UnitCost as the unit price for consumers that work with unit-aware detail lines.
        /// </summary>
        decimal IStockDetailWithUOM.UnitPrice
        {
            get { return UnitCost; }
        }
        #endregion
    }
}
