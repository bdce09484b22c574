/*
 * Where to take an item's purchase cost: a fixed UOM cost, the last purchase document of a given
 * type, or pricing rules; values run 1 to 9 with no gaps.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.BO.Inventory
{
    public enum StockPurchasePriceType
    {
        [XafDisplayName("Fixed Cost")]
        [ToolTip("Purchase Price of Item based on UOM")]
        [ImageName("Stocks")]
        UOM = 1,

        [XafDisplayName("Last Purchase Invoice")]
        [ToolTip("Last Purchase Invoice Purchase Cost")]
        [ImageName("BO_Invoice")]
        INV = 2,

        [XafDisplayName("Last Purchase Request")]
        [ToolTip("Last Purchase Request Purchase Cost")]
        [ImageName("Sales_QT")]
        PR = 3,

        [XafDisplayName("Last Purchase Order")]
        [ToolTip("Last Purchase Order Purchase Cost")]
        [ImageName("Sales_SO")]
        PO = 4,

        [XafDisplayName("Last Purchase Goods Received")]
        [ToolTip("Last Purchase Goods Received Purchase Cost")]
        [ImageName("BO_Order_Item")]
        GRN = 5,

        [XafDisplayName("Last Cash Purchase")]
        [ToolTip("Last Cash Purchase Cost")]
        [ImageName("Sales_CS")]
        CP = 6,

        /// <summary>
        /// CCN and CDN carry only a display name, with no tooltip or image.
        /// </summary>
        [XafDisplayName("Last Purchase Return")]
        CCN = 7,

        [XafDisplayName("Last Purchase DN")]
        CDN = 8,

        /// <summary>
        /// PricingRules is 9 here and in StockSalesPriceType, just as UOM is 1 and INV is 2 in
        /// both.
        /// </summary>
        [XafDisplayName("Pricing Rules")]
        [ImageName("BO_PriceGroups")]
        PricingRules = 9
    }
}
