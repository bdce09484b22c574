/*
 * Abstract base for purchase detail lines that adds supplier-item selection and packing quantities
 * to the inventory detail line. OnChanged links the fields: choosing a stock defaults the unit,
 * choosing a packing unit copies its rate into the per-pack quantity, and changing the pack count
 * or per-pack quantity sets Qty to their product. The explicit interface members let stock bundle
 * and balance-by-location code read and set the line through the same inherited properties, so
 * their setters run the same change logic. Display strings format the packing figures with decimal
 * places taken from system settings.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.BO.Base;
using PelriNo.BO.Stock;
using PelriNo.BO.Maint;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys;

namespace PelriNo.BO.Purchase
{
    /// <summary>
    /// The CopyMemberAlias attributes pair each tax and withholding-tax member here with a
    /// purchase-prefixed name. UnitCostMembers lists the price and amount members as one
    /// comma-separated string, so a renamed member must also be renamed inside that string.
    /// </summary>
    [NonPersistent]
    [CopyMemberAlias("TaxCode", "Purchase_Tax")]
    [CopyMemberAlias("TaxClass", "PURCHASETaxCls")]
    [CopyMemberAlias("TaxRate", "PURCHASETaxRate")]
    [CopyMemberAlias("TaxAmount", "PURCHASETaxAmt")]
    [CopyMemberAlias("TaxAmountLocal", "PURCHASETaxAmtL")]
    [CopyMemberAlias("WTaxCode", "Purchase_WTax")]
    [CopyMemberAlias("WTaxClass", "Purchase_WTaxClass")]
    [CopyMemberAlias("WTaxRate", "Purchase_WTaxRate")]
    [CopyMemberAlias("WTaxAmount", "Purchase_WTaxAmount")]
    [CopyMemberAlias("WTaxAmountLocal", "Purchase_WTaxAmountLocal")]
    [PelriNo.Sys.Attributes.UnitCostMembers("UnitPrice,NetAmount,Amount,NetAmountLocal,AmountLocal,SubAmount,SubAmountLocal")]
    [DevExpress.Persistent.Base.ExpandObjectMembers(DevExpress.Persistent.Base.ExpandObjectMembers.Always)]
    public abstract class NonAccountPurchaseDetailBaseObject : NonAccountInventoryDetailBaseObject,
        PelriNo.Interfaces.IStockBundle,
        PelriNo.Interfaces.IStockBalanceByLocation,
        PelriNo.Interfaces.IIsPurchaseType
        , PelriNo.Interfaces.IPackingUOMPurchase
        , PelriNo.Interfaces.IPackingUOM
    {

        protected NonAccountPurchaseDetailBaseObject(Session session)
            : base(session)
        {
        }

        CreditorItems _CreditorItem;

        /// <summary>
        /// The lookup is filtered by CreditorCriteria. ImmediatePostData sends the value back as
        /// soon as it is picked.
        /// </summary>
        [Persistent("CreditorItemId")]
        [PelriNo.Attributes.ExcelTemplateMember]
        [ImmediatePostData()]
        [XafDisplayName("Supplier Items")]
        [DataSourceCriteriaProperty("CreditorCriteria")]
        public CreditorItems CreditorItem
        {
            get
            {
                return _CreditorItem;
            }
            set
            {
                SetPropertyValue("CreditorItem", ref _CreditorItem, value);
            }
        }
        /// <summary>
        /// Builds the lookup filter for CreditorItem. Only a line that also implements
        /// IStockPurchaseItem gets a filter on its creditor's Id, and with no creditor the
        /// parameter is null. Any other line gets an empty criteria string.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public CriteriaOperator CreditorCriteria
        {
            get
            {
                if (this is IStockPurchaseItem)
                {
                    IStockPurchaseItem stockItem = (IStockPurchaseItem)this;
                    Guid? supplierId = null;
                    if (stockItem?.Creditor != null) supplierId = stockItem.Creditor.Id;
                    return CriteriaOperator.Parse("Creditor.Id = ?", supplierId);
                }
                return CriteriaOperator.Parse("");
            }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Setting a property in this method runs OnChanged again through SetPropertyValue.
            // Choosing a packing unit with rate 24 therefore sets PackingQty to 24, and that
            // change then sets Qty to 24 times Packing.
            if (propertyName == "Stock")
            {
                // While the line is in TransferHelper.ProcessingObjects, the stock's default unit
                // is not applied, so the unit copied with the line stays.
                if (PelriNo.Helpers.TransferHelper.ProcessingObjects.Contains(this)) return;
                if (this.Stock != null)
                {
                    // A unit that already belongs to the new stock is kept, so setting the stock
                    // again does not replace a unit chosen for it.
                    if (UOM != null && UOM.Stock == this.Stock) return;
                    // Uses the stock's purchase unit when the stock has a UOM link with one set,
                    // and the base unit otherwise.
                    UOM = this.Stock.StockUOMLink == null ? this.Stock.BaseUOM :(
                          this.Stock.StockUOMLink.PurchaseUOM == null ? this.Stock.BaseUOM: this.Stock.StockUOMLink.PurchaseUOM);
                }
                else
                {
                    // Each reset runs OnChanged again. Packing = 0 makes Qty 0 before PackingQty
                    // is cleared, and PackingQty = 0 recomputes it as 0 again.
                    UOM = PackingUOM = null;
                    Packing = 0;
                    PackingQty = 0;
                }
            }
            else
          if (propertyName == "PackingUOM")
            {
                // A cleared packing unit leaves PackingQty unchanged.
                if (PackingUOM != null) PackingQty = PackingUOM.Rate;
            }
            else
          if (propertyName == "PackingQty" || propertyName == "Packing")
            {
                // Qty is overwritten from the packing figures whenever either one changes. For
                // example, PackingQty 12 and Packing 3 give Qty 36, and any Qty typed earlier is
                // lost.
                Qty = PackingQty * Packing;
            }
        }
        /// <summary>
        /// A null IsBundled counts as not bundled.
        /// </summary>
        bool PelriNo.Interfaces.IStockBundle.IsBundled
        {
            get
            {
                if (IsBundled == null) return false;
                return (bool)IsBundled;
            }
        }

        UOMs fPackingUOM;
        /// <summary>
        /// Lists only the active units of this line's stock, and the field stays disabled until a
        /// stock is chosen.
        /// </summary>
        [Persistent("PackingUOMId")]
        [DataSourceCriteria("Stock = '@This.Stock' And IsActive = True")]
        [XafDisplayName("P UOM")]
        [PelriNo.Attributes.ExcelTemplateMember]
        [ImmediatePostData()]
        [Appearance("PackingUOM", Enabled = false, Criteria = "IsNull(Stock)")]
        public UOMs PackingUOM
        {
            get { return fPackingUOM; }
            set { SetPropertyValue("PackingUOM", ref fPackingUOM, value); }
        }

        decimal fPacking;
        [ImmediatePostData()]
        [PelriNo.Attributes.ExcelTemplateMember]
        [EditorAlias("PackingPurchasePropertyEditor")]
        [DbType("decimal(28,8)")]
        public decimal Packing
        {
            get
            {
                return fPacking;
            }
            set
            {
                SetPropertyValue<decimal>("Packing", ref fPacking, value);
            }
        }

        decimal fPackingQty;
        [ImmediatePostData()]
        [EditorAlias("PackingQtyPurchasePropertyEditor")]
        [PelriNo.Attributes.ExcelTemplateMember]
        [XafDisplayName("PQty")]
        [DbType("decimal(28,8)")]
        public decimal PackingQty
        {
            get
            {
                return fPackingQty;
            }
            set
            {
                SetPropertyValue<decimal>("PackingQty", ref fPackingQty, value);
            }
        }

        /// <summary>
        /// Returns an empty string unless both a stock and a packing unit are set. Decimal places
        /// come from two system settings that default to 0, so Packing 3 and PackingQty 12 format
        /// as "3 &lt;packing unit code&gt; x 12 &lt;base unit code&gt;", with group separators from
        /// the current culture.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string PackingUOMInfo
        {
            get
            {
                if (Stock != null && PackingUOM != null)
                {
                    int decimalPointPacking = SystemData.GetSystemData<int>(Session, "PackingDecimalPointInPurchase", 0);
                    int decimalPointQty = SystemData.GetSystemData<int>(Session, "PackingQtyDecimalPointInPurchase", 0);
                    return Packing.ToString(string.Format("N{0}", decimalPointPacking)) + " " + PackingUOM.UOMCode +
                            " x " + PackingQty.ToString(string.Format("N{0}", decimalPointQty)) + " " + Stock.BaseUOM.UOMCode;
                }
                return "";
            }

        }

        Stocks PelriNo.Interfaces.IStockBalanceByLocation.Stock
        {
            get { return this.Stock; }
        }

        /// <summary>
        /// Returns Guid.Empty when the master object is not an IDocBase.
        /// </summary>
        Guid PelriNo.Interfaces.IStockBalanceByLocation.DocumentId
        {
            get
            {
                if (this.MasterObject is IDocBase)
                {
                    return ((IDocBase)this.MasterObject).Id;
                }
                return Guid.Empty;
            }
        }

        void PelriNo.Interfaces.IStockBalanceByLocation.SetMaster(PelriNo.Interfaces.IMasterObject master)
        {
            this.MasterObject = master;
        }

        void PelriNo.Interfaces.IStockBalanceByLocation.SetLocation(StockLocations location)
        {
            this.StockLocation = location;
        }

        /// <summary>
        /// Setting the stock runs the OnChanged defaults, which can replace the unit, so SetUOM has
        /// to come after SetStock for an explicit unit to be kept.
        /// </summary>
        void PelriNo.Interfaces.IStockBalanceByLocation.SetStock(Stocks stock)
        {
            this.Stock = stock;
        }

        /// <summary>
        /// Writing Qty directly leaves Packing and PackingQty as they were, and a later change to
        /// either one recomputes Qty from them.
        /// </summary>
        void PelriNo.Interfaces.IStockBalanceByLocation.SetQuitity(decimal qty)
        {
            this.Qty = qty;
        }

        void PelriNo.Interfaces.IStockBalanceByLocation.SetUOM(UOMs uom)
        {
            this.UOM = uom;
        }
        /// <summary>
        /// Stored with two decimal places, hidden and read-only in views, and shown through
        /// DisplayPackingUOM1.
        /// </summary>
        decimal fPackingUOM1;
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("P UOM 1")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        public decimal PackingUOM1
        {
            get
            {
                return fPackingUOM1;
            }
            set
            {
                SetPropertyValue("PackingUOM1", ref fPackingUOM1, value);
            }
        }
        decimal fPackingUOM2;
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("P UOM 2")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [DbType("decimal(28,2)")]
        public decimal PackingUOM2
        {
            get
            {
                return fPackingUOM2;
            }
            set
            {
                SetPropertyValue("PackingUOM2", ref fPackingUOM2, value);
            }
        }
        /// <summary>
        /// Holds the unit code that DisplayPackingUOM1 shows after its count.
        /// </summary>
        string fHighestPackingUOM;
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Highest UOM Code")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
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
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Packing UOM 1")]
        [NonPersistent]
        [PelriNo.Sys.SysaVelModule3Member(PelriNo.Sys.ModuleValue3.Stock)]
        public string DisplayPackingUOM1
        {
            get
            {

                // The cast to int truncates, so 2.75 shows as "2" followed by HighestUOM. A value
                // of zero or less shows nothing.
                if (PackingUOM1 > 0 ) return ((int) PackingUOM1).ToString() + " " + HighestUOM;
                else return "" ;
            }
        }
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Packing UOM")]
        [NonPersistent]
        [PelriNo.Sys.SysaVelModule3Member(PelriNo.Sys.ModuleValue3.Stock)]
        public string DisplayPackingUOM2
        {
            get
            {

                // Shown only when positive. A line without a stock shows no unit after the count.
                if (PackingUOM2 > 0) return ((int)PackingUOM2).ToString() + " " + Stock?.BaseUOM.UOMCode;
                else return "";
            }
        }
    }
    
}
