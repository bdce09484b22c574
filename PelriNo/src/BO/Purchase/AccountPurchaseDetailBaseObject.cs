/*
 * Provides the abstract base for purchase detail lines, adding stock-location balance access,
 * supplier-item lookup and packing-unit handling on top of InventoryDetailBaseObject. OnChanged
 * links the fields in a chain: picking a stock picks a default UOM, and clearing it wipes the
 * packing data. Picking a packing UOM copies its rate into PackingQty, and any change to
 * PackingQty or Packing sets Qty to their product. The read-only string properties at the end
 * format the stored packing values for display.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.BO.Purchase
{
    /// <summary>
    /// Each CopyMemberAlias pairs a member of this line with a purchase-specific alias, and
    /// UnitCostMembers lists the price and amount members as one comma-separated string.
    /// </summary>
    [NonPersistent]
    [CopyMemberAlias(nameof(TaxCode), "Purchase_Tax")]
    [CopyMemberAlias(nameof(TaxClass), "PURCHASETaxCls")]
    [CopyMemberAlias(nameof(TaxRate), "PURCHASETaxRate")]
    [CopyMemberAlias(nameof(TaxAmount), "PURCHASETaxAmt")]
    [CopyMemberAlias(nameof(TaxAmountLocal), "PURCHASETaxAmtL")]
    [CopyMemberAlias(nameof(WTaxCode), "Purchase_WTax")]
    [CopyMemberAlias("WTaxClass", "Purchase_WTaxClass")]
    [CopyMemberAlias(nameof(WTaxRate), "Purchase_WTaxRate")]
    [CopyMemberAlias(nameof(WTaxAmount), "Purchase_WTaxAmount")]
    [CopyMemberAlias(nameof(WTaxAmountLocal), "Purchase_WTaxAmountLocal")]
    [UnitCostMembers(nameof(UnitPrice) + "," + nameof(NetAmount) + "," + nameof(Amount) + "," + nameof(NetAmountLocal)
        + "," + nameof(AmountLocal) + "," + nameof(SubAmount) + "," + nameof(SubAmountLocal))]
    public abstract class AccountPurchaseDetailBaseObject : InventoryDetailBaseObject, IStockBalanceByLocation, IStockBundle, IIsPurchaseType, IPackingUOMPurchase, IPackingUOM
    {
        #region IStockBalanceByLocation
        Stocks IStockBalanceByLocation.Stock => Stock;
        /// <summary>
        /// Only a master that is an IDocBase yields its Id, and any other master gives Guid.Empty.
        /// </summary>
        Guid IStockBalanceByLocation.DocumentId => (MasterObject is IDocBase)
            ? ((IDocBase)MasterObject).Id
            : Guid.Empty;
        /// <summary>
        /// These interface setters assign through the public properties rather than the fields, so
        /// the reactions in OnChanged apply to them as to a user edit.
        /// </summary>
        void IStockBalanceByLocation.SetMaster(IMasterObject master) { MasterObject = master; }
        void IStockBalanceByLocation.SetLocation(StockLocations location) { StockLocation = location; }
        void IStockBalanceByLocation.SetStock(Stocks stock) { Stock = stock; }
        void IStockBalanceByLocation.SetQuitity(decimal qty) { Qty = qty; }
        void IStockBalanceByLocation.SetUOM(UOMs uom) { UOM = uom; }
        #endregion
        /// <summary>
        /// A null IsBundled counts as not bundled.
        /// </summary>
        bool IStockBundle.IsBundled => IsBundled ?? false;

        protected AccountPurchaseDetailBaseObject(Session session) : base(session) { }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // The base reactions run first, before the ones below.
            base.OnChanged(propertyName, oldValue, newValue);
            switch (propertyName)
            {
                case nameof(Stock):
                    // While TransferHelper is processing this line, the UOM is left untouched.
                    if (TransferHelper.ProcessingObjects.Contains(this)) return;
                    if (Stock != null)
                    {
                        // The current UOM is kept if it already belongs to the new stock.
                        if (UOM != null && UOM.Stock == Stock) return;
                        // Falls back to BaseUOM when the stock has no StockUOMLink or the link has
                        // no PurchaseUOM, and otherwise uses PurchaseUOM.
                        UOM = Stock.StockUOMLink == null ? Stock.BaseUOM : Stock.StockUOMLink.PurchaseUOM == null ? Stock.BaseUOM : Stock.StockUOMLink.PurchaseUOM;
                    }
                    else
                    {
                        // XPO's SetPropertyValue calls OnChanged again when a value really
                        // changes, so zeroing nonzero packing values also brings Qty to 0 through
                        // the case below.
                        PackingUOM = null;
                        Packing = PackingQty = 0;
                    }
                    break;
                case nameof(PackingUOM):
                    // The rate feeds PackingQty and then Qty. For example, a rate of 12 with
                    // Packing 3 gives PackingQty 12 and Qty 36.
                    if (PackingUOM != null) PackingQty = PackingUOM.Rate;
                    break;
                case nameof(PackingQty) or
                nameof(Packing):
                    Qty = PackingQty * Packing;
                    break;
            }
        }
        #region IIsPurchaseType

        private CreditorItems _CreditorItem;
        /// <summary>
        /// Stored in column CreditorItemId, and the lookup list is filtered by CreditorCriteria.
        /// </summary>
        [Persistent("CreditorItemId")]
        [DataSourceCriteriaProperty(nameof(CreditorCriteria))]
        [XafDisplayName("Supplier Items")]
        [ExcelTemplateMember]//导入模板
        [ImmediatePostData]
        public CreditorItems CreditorItem
        {
            get
            {
                return _CreditorItem;
            }
            set
            {
                SetPropertyValue<CreditorItems>(nameof(CreditorItem), ref _CreditorItem, value);
            }
        }

        [Browsable(false)]
        [NonPersistent]
        public CriteriaOperator CreditorCriteria
        {
            get
            {
                // Only lines that also implement IStockPurchaseItem filter supplier items by
                // creditor. With no Creditor the id stays null and is passed as the parameter.
                if (this is IStockPurchaseItem item)
                {
                    Guid? id = null;
                    if (item?.Creditor != null)
                    {
                        id = item.Creditor.Id;
                    }
                    return CriteriaOperator.Parse("Creditor.Id = ?", id);
                }
                return CriteriaOperator.Parse("");
            }
        }
        #endregion
        #region IPackingUOMPurchase 
        private UOMs fPackingUOM;
        /// <summary>
        /// The lookup offers only active UOMs of this line's stock, and the editor is disabled
        /// while Stock is null.
        /// </summary>
        [Persistent("PackingUOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [Appearance("PackingUOM", Enabled = false, Criteria = "IsNull(Stock)")]
        [ExcelTemplateMember]//导入模板
        [ImmediatePostData]
        [XafDisplayName("P UOM")]
        public UOMs PackingUOM
        {
            get { return fPackingUOM; }
            set { SetPropertyValue<UOMs>(nameof(PackingUOM), ref fPackingUOM, value); }
        }
        private decimal fPacking;
        [ExcelTemplateMember]//导入模板
        [ImmediatePostData]
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingPurchasePropertyEditor")]
        public decimal Packing
        {
            get { return fPacking; }
            set { SetPropertyValue<decimal>(nameof(Packing), ref fPacking, value); }
        }
        private decimal fPackingQty;
        [XafDisplayName("PQty")]
        [ExcelTemplateMember]//导入模板
        [ImmediatePostData]
        [DbType("decimal(28,8)")]
        [EditorAlias("PackingQtyPurchasePropertyEditor")]
        public decimal PackingQty
        {
            get { return fPackingQty; }
            set { SetPropertyValue<decimal>(nameof(PackingQty), ref fPackingQty, value); }
        }

        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public String PackingUOMInfo
        {
            get
            {
                // The decimal places come from system settings and default to 0. For example,
                // Packing 3, PackingQty 12 and settings 0 and 2 give "3 <packing UOM code> x 12.00
                // <base UOM code>". Without a stock or packing UOM the result is empty.
                if (Stock != null && PackingUOM != null)
                {
                    int v1 = SystemData.GetSystemData<int>(Session, "PackingDecimalPointInPurchase", 0);
                    int v2 = SystemData.GetSystemData<int>(Session, "PackingQtyDecimalPointInPurchase", 0);
                    return Packing.ToString(String.Format("N{0}", v1)) + " " + PackingUOM.UOMCode +
                        " x " + PackingQty.ToString(String.Format("N{0}", v2)) + " " + Stock.BaseUOM.UOMCode;
                }
                return "";
            }
        }

        private decimal fPackingUOM1;
        /// <summary>
        /// Read-only and hidden, stored with two decimal places, and shown only through
        /// DisplayPackingUOM1.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 1")]
        public decimal PackingUOM1
        {
            get => fPackingUOM1;
            set => SetPropertyValue(nameof(PackingUOM1), ref fPackingUOM1, value);
        }

        private decimal fPackingUOM2;
        /// <summary>
        /// Read-only and hidden, stored with two decimal places, and shown only through
        /// DisplayPackingUOM2.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        [XafDisplayName("P UOM 2")]
        public decimal PackingUOM2
        {
            get => fPackingUOM2;
            set => SetPropertyValue(nameof(PackingUOM2), ref fPackingUOM2, value);
        }
        private string fHighestPackingUOM;
        /// <summary>
        /// Read-only and hidden, and supplies the unit code appended in DisplayPackingUOM1.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [XafDisplayName("Highest UOM Code")]
        public string HighestUOM
        {
            get => fHighestPackingUOM;
            set => SetPropertyValue("HighestPackingUOM", ref fHighestPackingUOM, value);
        }

        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.CNY)]
        [NonPersistent]
        [XafDisplayName("Packing UOM 1")]
        public string DisplayPackingUOM1
        {
            get
            {
                // The value is truncated, not rounded, so 2.75 shows as "2 " followed by
                // HighestUOM. Zero or negative values show nothing.
                if (PackingUOM1 > 0)
                    return ((int)PackingUOM1).ToString() + " " + HighestUOM;
                else return "";
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [SysaVelModule3Member(ModuleValue3.CNY)]
        [NonPersistent]
        [XafDisplayName("Packing UOM")]
        public string DisplayPackingUOM2
        {
            get
            {
                // Truncates like DisplayPackingUOM1 but appends the stock's base UOM code. With no
                // Stock the code part is empty, so 2.75 shows as "2 ".
                if (PackingUOM2 > 0)
                    return ((int)PackingUOM2).ToString() + " " + Stock?.BaseUOM.UOMCode;
                else return "";
            }
        }
        #endregion

    }
}
