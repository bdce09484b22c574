/*
 * Stores, for one stock item, which of its units of measure serve as the defaults for sales,
 * purchases, sales packing and purchase packing. The unique index on Stock allows at most one link
 * row per stock. Each UOM lookup is filled from that stock's own UOMsCollection, so Stock must be
 * chosen first.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys.Security;

namespace PelriNo.BO.Stock
{
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    public class StockUOMLinks : XPBaseObject
    {
        public StockUOMLinks(Session session) : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        /// <summary>
        /// Integer key generated by XPO, so new rows need no Id assigned.
        /// </summary>
        int fId;
        [Key(true)]
        public int Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue(nameof(Id), ref fId, value);
            }
        }
        Stocks fStock;
        /// <summary>
        /// Only active, non-bundled stocks are offered. ImmediatePostData posts the choice at once
        /// so the four UOM lookups, which depend on Stock, refresh. A second link for the same
        /// stock fails on the unique index when saved.
        /// </summary>
        [ImmediatePostData]
        [Indexed(Name = "UQ_StockUOMLinks_Stock", Unique = true)]
        [Persistent("StockId")]
        [DataSourceCriteria("IsActive And IsBundled = False")]
        public Stocks Stock
        {
            get
            {
                return fStock;
            }
            set
            {
                SetPropertyValue(nameof(Stock), ref fStock, value);
            }
        }
        /// <summary>
        /// The lookup list comes from Stock.UOMsCollection; changing Stock later does not clear a
        /// UOM already picked here or in the three properties below.
        /// </summary>
        UOMs fSalesUOM;
        [Persistent("SalesUOMId")]
        [DataSourceProperty("Stock.UOMsCollection")]
        public UOMs SalesUOM
        {
            get
            {
                return fSalesUOM;
            }
            set
            {
                SetPropertyValue(nameof(SalesUOM), ref fSalesUOM, value);
            }
        }
        UOMs fPurchaseUOM;
        [Persistent("PurchaseUOMId")]
        [DataSourceProperty("Stock.UOMsCollection")]
        public UOMs PurchaseUOM
        {
            get
            {
                return fPurchaseUOM;
            }
            set
            {
                SetPropertyValue(nameof(PurchaseUOM), ref fPurchaseUOM, value);
            }
        }
        UOMs fSalesPackingUOM;
        [Persistent("SalesPackingUOMId")]
        [DataSourceProperty("Stock.UOMsCollection")]
        public UOMs SalesPackingUOM
        {
            get
            {
                return fSalesPackingUOM;
            }
            set
            {
                SetPropertyValue(nameof(SalesPackingUOM), ref fSalesPackingUOM, value);
            }
        }
        UOMs fPurchasePackingUOM;
        [Persistent("PurchasePackingUOMId")]
        [DataSourceProperty("Stock.UOMsCollection")]
        public UOMs PurchasePackingUOM
        {
            get
            {
                return fPurchasePackingUOM;
            }
            set
            {
                SetPropertyValue(nameof(PurchasePackingUOM), ref fPurchasePackingUOM, value);
            }
        }
    }
}
