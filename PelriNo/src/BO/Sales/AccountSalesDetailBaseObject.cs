/*
 * Abstract base for sales detail lines that keeps stock, unit of measure, packing and quantity in
 * step and exposes the line to stock-balance-by-location code. OnChanged is the hub: a Stock
 * change picks a default UOM or clears packing, and a packing change recomputes Qty. PackingUOM,
 * PackingQty and Packing form a chain, because setting PackingUOM writes PackingQty, which in turn
 * rewrites Qty. The explicit IStockBalanceByLocation setters go through the same properties, so
 * they trigger the same reactions. The remaining members build filter criteria and display strings
 * from the stored values.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;
using System.Linq;
using Xpand.Utils.Helpers;

namespace PelriNo.BO.Sales
{
    [CopyMemberAlias(nameof(TaxCode), "SalesTaxCode")]
    [CopyMemberAlias(nameof(TaxClass), "SalesTaxCls")]
    [CopyMemberAlias(nameof(TaxRate), "SalesTaxRate")]
    [CopyMemberAlias(nameof(TaxAmount), "SalesTaxAmt")]
    [CopyMemberAlias(nameof(TaxAmountLocal), "SalesTaxAmtL")]
    [CopyMemberAlias(nameof(WTaxCode), "Sales_WTax")]
    [CopyMemberAlias("WTaxClass", "Sales_WTaxClass")]
    [CopyMemberAlias(nameof(WTaxRate), "Sales_WTaxRate")]
    [CopyMemberAlias(nameof(WTaxAmount), "Sales_WTaxAmount")]
    [CopyMemberAlias(nameof(WTaxAmountLocal), "Sales_WTaxAmountLocal")]
    [SellingPriceMembers(nameof(UnitPrice) + "," + nameof(NetAmount) + "," + nameof(Amount) + "," +
        nameof(NetAmountLocal) + "," + nameof(AmountLocal) + "," + nameof(SubAmount) + "," + nameof(SubAmountLocal))]

    [NonPersistent]
    public abstract class AccountSalesDetailBaseObject : InventoryDetailBaseObject, IStockBundle, IStockBalanceByLocation, IIsSalesType, IPackingUOMSales, IPackingUOM
    {
        #region Property & Local declaration
        DebtorItems _DebtorItem;
        UOMs fPackingUOM;
        decimal fPacking;
        decimal fPackingQty;
        decimal fPackingUOM1;
        decimal fPackingUOM2;
        string fHighestPackingUOM;
        protected AccountSalesDetailBaseObject(Session session) : base(session) { }

        #endregion
        /// <summary>
        /// Reacts after the base handler, so base logic tied to the same property runs first.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            switch (propertyName)
            {
                case nameof(Stock):
                    // While this line is in TransferHelper.ProcessingObjects, a Stock change
                    // leaves UOM and packing untouched.
                    if (TransferHelper.ProcessingObjects.Contains(this)) return;
                    if (Stock != null)
                    {
                        // A UOM that already belongs to the new stock is kept instead of being
                        // replaced by a default.
                        if (UOM != null && UOM.Stock == Stock) return;
                        // The sales UOM is used only when the stock has a UOM link and that link
                        // has a SalesUOM; otherwise BaseUOM is used.
                        UOM = Stock.StockUOMLink == null ? Stock.BaseUOM :
                            Stock.StockUOMLink.SalesUOM == null ? Stock.BaseUOM : Stock.StockUOMLink.SalesUOM;
                    }
                    else
                    {
                        // Clearing stock zeroes packing; each actual change of Packing or
                        // PackingQty runs the case below, so Qty becomes 0, but if both were
                        // already 0 Qty is left as it was.
                        PackingUOM = null;
                        Packing = 0;
                        PackingQty = 0;
                    }
                    break;
                #region Packing
                case nameof(PackingUOM):
                    // Assigning PackingQty raises its own change, so Qty is recomputed too; for
                    // example, Rate 12 with Packing 3 gives PackingQty 12 and Qty 36. A null
                    // PackingUOM leaves PackingQty unchanged.
                    if (PackingUOM != null) PackingQty = PackingUOM.Rate;
                    break;

                case nameof(PackingQty):
                case nameof(Packing):
                    // Qty is always overwritten from packing, so a Qty typed by hand is lost on
                    // the next Packing or PackingQty change.
                    Qty = PackingQty * Packing;
                    break;
                    #endregion
            }
        }
        /// <summary>
        /// A null IsBundled counts as not bundled for stock bundle handling.
        /// </summary>
        bool IStockBundle.IsBundled => IsBundled ?? false;
        [ExcelTemplateMember]
        [Persistent("DebtorItemId")]
        [DataSourceCriteriaProperty(nameof(DebtorItemCriteria))]
        [XafDisplayName("Customer Items"), ImmediatePostData]
        public DebtorItems DebtorItem
        {
            get { return _DebtorItem; }
            set { SetPropertyValue(nameof(DebtorItem), ref _DebtorItem, value); }
        }
        [Browsable(false)]
        [NonPersistent]
        public CriteriaOperator DebtorItemCriteria
        {
            get
            {
                // Only lines that are IStockSalesItem filter customer items by debtor, and the
                // debtor Id is passed as a query parameter.
                if (this is IStockSalesItem)
                {
                    var stockSales = this as IStockSalesItem;
                    // With no debtor the parameter stays null, so the criterion compares Debtor.Id
                    // with null.
                    Guid? debtorId = null;
                    if (stockSales?.Debtor != null)
                    {
                        debtorId = stockSales.Debtor.Id;
                    }

                    return CriteriaOperator.Parse("Debtor.Id = ?", debtorId);
                }
                // Other detail types get a criterion parsed from an empty string, with no debtor
                // condition.
                return CriteriaOperator.Parse("");
            }
        }
        /// <summary>
        /// Service cost for sales
        /// </summary>
        [ExcelTemplateMember]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [EditorAlias("PricePropertyEditor")]
        [Rounding(typeof(PriceRounding))]
        [Appearance(nameof(ServiceCost), Enabled = false, Criteria = "IsNull(Stock)")]
        public decimal ServiceCost { get => GetPropertyValue<decimal>(); set => SetPropertyValue(value); }
        #region 
        [ExcelTemplateMember]
        [ImmediatePostData]
        [XafDisplayName("P UOM")]
        [Persistent("PackingUOMId")]
        [Appearance(nameof(PackingUOM), Enabled = false, Criteria = "IsNull(Stock)")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        public UOMs PackingUOM
        {
            get { return fPackingUOM; }
            set { SetPropertyValue(nameof(PackingUOM), ref fPackingUOM, value); }
        }
        [ExcelTemplateMember]
        [ImmediatePostData]
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingSalesPropertyEditor")]
        public decimal Packing
        {
            get { return fPacking; }
            set { SetPropertyValue(nameof(Packing), ref fPacking, value); }
        }
        [ExcelTemplateMember]
        [XafDisplayName("PQty")]
        [ImmediatePostData]
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingQtySalesPropertyEditor")]
        [ModelDefault("AllowEdit", "false")]
        public decimal PackingQty
        {
            get { return fPackingQty; }
            set
            {
                SetPropertyValue(nameof(PackingQty), ref fPackingQty, value);
            }
        }
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string PackingUOMInfo
        {
            get
            {
                if (Stock != null && PackingUOM != null)
                {
                    // Decimal places come from system settings; with 0 and 2, Packing 3, packing
                    // code BOX, PackingQty 12 and base code PCS, the text is "3 BOX x 12.00 PCS".
                    int packingDecPoint = SystemData.GetSystemData<int>(Session, "PackingDecimalPointInSales");
                    int packingQtyDecPoint = SystemData.GetSystemData<int>(Session, "PackingQtyDecimalPointInSales");
                    return Packing.ToString($"N{packingDecPoint}") + " " + PackingUOM.UOMCode + " x " + PackingQty.ToString($"N{packingQtyDecPoint}") + " " + Stock.BaseUOM.UOMCode;
                }
                // An empty string is returned unless both Stock and PackingUOM are set.
                return "";
            }
        }
        #endregion

        #region IStockBalanceByLocation

        Stocks IStockBalanceByLocation.Stock => Stock;

        Guid IStockBalanceByLocation.DocumentId
        {
            get
            {
                // Lines whose master is not an IDocBase report Guid.Empty as their document.
                if (MasterObject is IDocBase)
                {
                    return ((IDocBase)MasterObject).Id;
                }
                return Guid.Empty;
            }
        }

        void IStockBalanceByLocation.SetMaster(IMasterObject master) => MasterObject = master;
        void IStockBalanceByLocation.SetLocation(StockLocations location) => StockLocation = location;
        /// <summary>
        /// Assigning Stock runs the Stock branch of OnChanged, which may pick a default UOM, so a
        /// later SetUOM call decides the final UOM.
        /// </summary>
        void IStockBalanceByLocation.SetStock(Stocks stock) => Stock = stock;
        /// <summary>
        /// Qty is set directly here, without going through Packing or PackingQty.
        /// </summary>
        void IStockBalanceByLocation.SetQuitity(decimal qty) => Qty = qty;
        void IStockBalanceByLocation.SetUOM(UOMs uom) => UOM = uom;

        #endregion

        #region UOM Source1 and UOM Source2
        /// <summary>
        /// Stored with two decimals; no code here sets this value, and it is read by
        /// DisplayPackingUOM1.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 1")]
        public decimal PackingUOM1
        {
            get { return fPackingUOM1; }
            set { SetPropertyValue(nameof(PackingUOM1), ref fPackingUOM1, value); }
        }

        /// <summary>
        /// Same storage as PackingUOM1; DisplayPackingUOM2 shows it with the stock's base UOM code.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 2")]
        public decimal PackingUOM2
        {
            get { return fPackingUOM2; }
            set { SetPropertyValue(nameof(PackingUOM2), ref fPackingUOM2, value); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Highest UOM Code")]
        public string HighestUOM
        {
            get { return fHighestPackingUOM; }
            set { SetPropertyValue("HighestPackingUOM", ref fHighestPackingUOM, value); }
        }

        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(Sys.ModuleValue3.ShowStockPacking)]
        [XafDisplayName("Packing UOM 1")]
        [NonPersistent]
        public string DisplayPackingUOM1
        {
            get
            {

                // The int cast drops the fraction, so 2.75 with HighestUOM CTN shows as "2 CTN";
                // values of 0 or less show nothing.
                if (Stock != null && PackingUOM1 > 0) return ((int)PackingUOM1) + " " + HighestUOM;
                else return "";

            }
        }

        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(Sys.ModuleValue3.ShowStockPacking)]
        [XafDisplayName("Packing UOM")]
        [NonPersistent]
        public string DisplayPackingUOM2
        {
            get
            {
                // Uses the same truncation as above, but labels the count with the stock's base
                // UOM code.
                if (Stock != null && PackingUOM2 > 0) return ((int)PackingUOM2) + " " + Stock.BaseUOM.UOMCode;
                else return "";

            }
        }


        #endregion
    }
}
