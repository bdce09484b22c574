/*
 * An abstract XPO base for sales detail lines that keeps unit of measure, packing and quantity in
 * step as properties change. Setting Stock picks a default sales UOM or clears the packing fields.
 * Setting PackingUOM copies its rate into PackingQty, and a change to PackingQty or Packing sets
 * Qty to their product, so one PackingUOM change can cascade down to Qty. While the line is listed
 * in TransferHelper.ProcessingObjects, the cascade is skipped. The class also exposes
 * stock-balance setters, a customer-item lookup filter and formatted packing text.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Interfaces;

namespace PelriNo.BO.Sales
{
    [NonPersistent]
    [SellingPriceMembers("UnitPrice,NetAmount,Amount,NetAmountLocal,AmountLocal,SubAmount,SubAmountLocal")]
    [CopyMemberAliasAttribute("TaxCode", "SalesTaxCode")]
    [CopyMemberAliasAttribute("TaxClass", "SalesTaxCls")]
    [CopyMemberAliasAttribute("TaxRate", "SalesTaxRate")]
    [CopyMemberAliasAttribute("TaxAmount", "SalesTaxAmt")]
    [CopyMemberAliasAttribute("TaxAmountLocal", "SalesTaxAmtL")]
    [CopyMemberAliasAttribute("WTaxCode", "Sales_WTax")]
    [CopyMemberAliasAttribute("WTaxClass", "Sales_WTaxClass")]
    [CopyMemberAliasAttribute("WTaxRate", "Sales_WTaxRate")]
    [CopyMemberAliasAttribute("WTaxAmount", "Sales_WTaxAmount")]
    [CopyMemberAliasAttribute("WTaxAmountLocal", "Sales_WTaxAmountLocal")]
    public abstract class NonAccountSalesDetailBaseObject : NonAccountInventoryDetailBaseObject, IStockBundle, IStockBalanceByLocation, IIsSalesType, IPackingUOMSales, IPackingUOM
    {
        protected NonAccountSalesDetailBaseObject(Session session)
            : base(session)
        {

        }
        DebtorItems _DebtorItem;
        /// <summary>
        /// The base handler runs first, then the switch on propertyName; each branch returns
        /// without changing other members while this object is in TransferHelper.ProcessingObjects.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "Stock")
            {
                if (TransferHelper.ProcessingObjects.Contains(this)) return;
                if (Stock != null)
                {
                    // A UOM that already belongs to the new stock is kept, so reselecting a stock
                    // does not undo a user's choice of UOM.
                    if (UOM != null && UOM.Stock == Stock) return;
                    // Only stock with an empty ItemTypeCode gets a default: the link's SalesUOM,
                    // else BaseUOM when either the link or its SalesUOM is null.
                    if (String.IsNullOrEmpty(Stock.ItemTypeCode))
                        UOM = Stock.StockUOMLink == null ? Stock.BaseUOM : Stock.StockUOMLink.SalesUOM == null ? Stock.BaseUOM : Stock.StockUOMLink.SalesUOM;
                }
                else
                {
                    // Setting Packing and PackingQty to zero re-enters OnChanged through the
                    // branch below whenever a value actually changes, which sets Qty to their
                    // product.
                    UOM = PackingUOM = null;
                    Packing = 0;
                    PackingQty = 0;
                }

            }
            else if (propertyName == "PackingUOM")
            {
                if (TransferHelper.ProcessingObjects.Contains(this)) return;
                // This assignment in turn runs the Packing branch, e.g. Rate 12 with Packing 3
                // gives PackingQty 12 and then Qty 36; a null PackingUOM leaves PackingQty as it
                // was.
                if (this.PackingUOM != null) PackingQty = PackingUOM.Rate;
            }
            else if (propertyName == "PackingQty" || propertyName == "Packing")
            {
                if (TransferHelper.ProcessingObjects.Contains(this)) return;
                // Qty is derived and overwritten here, e.g. PackingQty 2.5 and Packing 4 give Qty
                // 10.
                Qty = PackingQty * Packing;
            }
        }
        /// <summary>
        /// A null IsBundled is reported as not bundled.
        /// </summary>
        bool IStockBundle.IsBundled { get { return (IsBundled == null) ? false : (bool)IsBundled; } }

        /// <summary>
        /// The lookup for this reference is filtered by the criteria that DebtorItemCriteria
        /// returns.
        /// </summary>
        [DataSourceCriteriaProperty("DebtorItemCriteria")]
        [Persistent("DebtorItemId")]
        [ImmediatePostData]
        [XafDisplayName("Customer Items")]
        [ExcelTemplateMember]
        public DebtorItems DebtorItem
        {
            get { return _DebtorItem; }
            set { SetPropertyValue("DebtorItem", ref _DebtorItem, value); }
        }
        [NonPersistent]
        [Browsable(false)]
        public CriteriaOperator DebtorItemCriteria
        {
            get
            {
                // Only subclasses implementing IStockSalesItem get a filter, which matches
                // customer items on the line's debtor Id; with no debtor the parameter is null.
                if (this is IStockSalesItem)
                {
                    IStockSalesItem item = this as IStockSalesItem;
                    Guid? debtor = null;
                    if (item?.Debtor != null)
                    {
                        debtor = item.Debtor.Id;
                    }
                    return CriteriaOperator.Parse("Debtor.Id = ?", debtor);
                }
                else
                    return CriteriaOperator.Parse("");
            }
        }
        /// <summary>
        /// Hidden in both views, and not editable until a Stock is chosen; values are rounded with
        /// PriceRounding.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("ServiceCost", Enabled = false, Criteria = "IsNull(Stock)")]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [ExcelTemplateMember]
        public decimal ServiceCost
        {
            get { return GetPropertyValue<decimal>("ServiceCost"); }
            set { SetPropertyValue("ServiceCost", value); }
        }
        private UOMs fPackingUOM;
        /// <summary>
        /// The lookup offers only active UOMs of this line's Stock, and ImmediatePostData posts the
        /// choice at once so the OnChanged cascade refreshes PackingQty and Qty in the UI.
        /// </summary>
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Persistent("PackingUOMId")]
        [XafDisplayName("P UOM")]
        [ExcelTemplateMember]
        [Appearance("PackingUOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ImmediatePostData]
        public UOMs PackingUOM
        {
            get => fPackingUOM;
            set => SetPropertyValue<UOMs>("PackingUOM", ref fPackingUOM, value);
        }
        private decimal fPacking;
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingSalesPropertyEditor")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public decimal Packing
        {
            get => fPacking;
            set => SetPropertyValue<decimal>("Packing", ref fPacking, value);
        }
        private decimal fPackingQty;
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingQtySalesPropertyEditor")]
        [XafDisplayName("PQty")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public decimal PackingQty
        {
            get => fPackingQty;
            set => SetPropertyValue<decimal>("PackingQty", ref fPackingQty, value);
        }
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string PackingUOMInfo
        {
            get
            {
                // Decimal places come from system settings, defaulting to 0, e.g. Packing 3,
                // PackingQty 12 gives "3 BOX x 12 PCS" with the packing UOM code and the stock's
                // base UOM code; without stock or packing UOM it is empty.
                if (Stock != null && PackingUOM != null)
                {
                    int packingdecimalpoint = SystemData.GetSystemData<int>(Session, "PackingDecimalPointInSales", 0);
                    int packingQtydecimalpoint = SystemData.GetSystemData<int>(Session, "PackingQtyDecimalPointInSales", 0);
                    return Packing.ToString(string.Format("N{0}", packingdecimalpoint)) + " " + PackingUOM.UOMCode + " x " + PackingQty.ToString(string.Format("N{0}", packingQtydecimalpoint)) + " " + Stock.BaseUOM.UOMCode;
                }
                else
                    return "";
            }
        }
        /// <summary>
        /// These explicit interface members map balance-by-location calls onto the line's own
        /// properties.
        /// </summary>
        Stocks IStockBalanceByLocation.Stock
        {
            get
            {
                return Stock;
            }
        }
        Guid IStockBalanceByLocation.DocumentId
        {
            get
            {
                // Guid.Empty is returned when the master is not an IDocBase.
                if (MasterObject is IDocBase)
                {
                    return ((IDocBase)MasterObject).Id;
                }
                return Guid.Empty;
            }
        }


        void IStockBalanceByLocation.SetMaster(IMasterObject master)
        {
            MasterObject = master;
        }

        void IStockBalanceByLocation.SetLocation(StockLocations location)
        {
            StockLocation = location;
        }

        /// <summary>
        /// Assigning Stock here runs the Stock branch of OnChanged like any other edit, so UOM and
        /// packing may be reset.
        /// </summary>
        void IStockBalanceByLocation.SetStock(Stocks stock)
        {
            Stock = stock;
        }

        void IStockBalanceByLocation.SetQuitity(decimal qty)
        {
            // Writing Qty directly does not touch Packing or PackingQty, so the two can disagree
            // until one of them changes again.
            Qty = qty;
        }

        void IStockBalanceByLocation.SetUOM(UOMs uom)
        {
            UOM = uom;
        }
        /// <summary>
        /// PackingUOM1 and PackingUOM2 are stored with two decimals, hidden and not editable in the
        /// model; they feed the display strings below.
        /// </summary>
        decimal fPackingUOM1;

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("P UOM 1")]
        [DbType("decimal(28,2)")]
        [ModelDefault("AllowEdit", "False")]
        public decimal PackingUOM1
        {
            get
            {
                return fPackingUOM1;
            }
            set
            {
                SetPropertyValue(nameof(PackingUOM1), ref fPackingUOM1, value);
            }
        }

        decimal fPackingUOM2;

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("P UOM 2")]
        [DbType("decimal(28,2)")]
        [ModelDefault("AllowEdit", "False")]
        public decimal PackingUOM2
        {
            get
            {
                return fPackingUOM2;
            }
            set
            {
                SetPropertyValue(nameof(PackingUOM2), ref fPackingUOM2, value);
            }
        }
        /// <summary>
        /// Holds the unit code that DisplayPackingUOM1 appends to PackingUOM1.
        /// </summary>
        string fHighestPackingUOM;

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("Highest UOM Code")]
        [ModelDefault("AllowEdit", "False")]
        public string HighestUOM
        {
            get
            {
                return fHighestPackingUOM;
            }
            set
            {
                SetPropertyValue("HighestPackingUOM", ref fHighestPackingUOM, value);
            }
        }
        [NonPersistent]
        [SysaVelModule3Member(ModuleValue3.Packing)]
        [XafDisplayName("Packing UOM 1")]
        [ModelDefault("AllowEdit", "False")]
        public string DisplayPackingUOM1
        {
            get
            {
                // The count is truncated to a whole number, e.g. 3.75 shows as "3" plus
                // HighestUOM; zero or negative gives an empty string.
                return PackingUOM1 > 0 ? ((int)PackingUOM1).ToString() + " " + HighestUOM : "";
            }
        }
        [NonPersistent]
        [SysaVelModule3Member(ModuleValue3.Packing)]
        [XafDisplayName("Packing UOM")]
        [ModelDefault("AllowEdit", "False")]
        public string DisplayPackingUOM2
        {
            get
            {
                // Shows the count in the stock's base UOM code, truncated like above; empty when
                // the count is not positive or no Stock is set.
                return PackingUOM2 > 0 && Stock != null ? ((int)PackingUOM2).ToString() + " " + Stock.BaseUOM.UOMCode : "";
            }
        }
    }
}
