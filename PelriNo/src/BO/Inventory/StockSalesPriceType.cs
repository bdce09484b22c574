/*
 * Where to take an item's selling price: a fixed UOM price, the last sales document of a given
 * type, or pricing rules; values run 1 to 9.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.BO.Inventory
{
    //Used in Stock maint, item code
    public enum StockSalesPriceType
    {
        [XafDisplayName("Fixed Price")]
        [ToolTip("Sales Price of Item based on UOM")]
        [ImageName("Stocks")]
        UOM = 1,

        [XafDisplayName("Last Sales Invoice")]
        [ToolTip("Last Sales Invoice Selling Price")]
        [ImageName("BO_Invoice")]
        INV = 2,

        [XafDisplayName("Last Cash Sales")]
        [ToolTip("Last Cash Sales Selling Price")]
        [ImageName("Sales_CS")]
        CS = 3,

        [XafDisplayName("Last Sales Delivery Order")]
        [ToolTip("Last Sales Delivery Order Selling Price")]
        [ImageName("BO_Order_Item")]
        DO = 4,

        [XafDisplayName("Last Sales Order")]
        [ToolTip("Last Sales Order Selling Price")]
        [ImageName("Sales_SO")]
        SO = 5,

        [XafDisplayName("Last Quotation")]
        [ToolTip("Last Quotation Selling Price")]
        [ImageName("Sales_QT")]
        QT = 6,

        /// <summary>
        /// CN and DN have no attributes, so they get no display name, tooltip or image; values 7
        /// and 8 keep the sequence unbroken.
        /// </summary>
        CN = 7,
        DN = 8,

        [XafDisplayName("Pricing Rules")]
        [ImageName("BO_PriceGroups")]
        PricingRules = 9
    }
}
