/*
 * Sources for a stock entry's unit cost: a fixed UOM cost, last purchase price, weighted average,
 * FIFO, or the last document of a given stock transaction type. Each member has a display name and
 * an image name, and values run from 1 with no gaps.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.BO.Inventory
{
    public enum StockEntriesPriceType
    {
        [XafDisplayName("Fixed Cost")]
        [ToolTip("Purchase Price of Item based on UOM")]
        [ImageName("Stocks")]
        UOM = 1,

        [XafDisplayName("Last Purchase Price")]
        [ToolTip("Last Purchase Price of Item")]
        [ImageName("Stocks")]
        LPP = 2,

        [XafDisplayName("Weighted Average")]
        [ToolTip("Weighted Average Cost of Item")]
        [ImageName("Stocks")]
        WA = 3,

        [XafDisplayName("First In First Out")]
        [ToolTip("First In First Out Cost of Item")]
        [ImageName("Stocks")]
        FIFO = 4,

        /// <summary>
        /// SOB and every member after it carry no ToolTip, so only the display name and image
        /// describe them.
        /// </summary>
        [XafDisplayName("Last Stock Opening Balance")]
        [ImageName("StockOB")]
        SOB = 5,

        [XafDisplayName("Last Stock Adjustment")]
        [ImageName("Stocks")]
        SAdj = 6,

        [XafDisplayName("Last Stock Out")]
        [ImageName("StockOuts")]
        SOut = 7,

        [XafDisplayName("Last Stock In")]
        [ImageName("StockIns")]
        SIns = 8,

        [XafDisplayName("Last Stock Transfer")]
        [ImageName("Stocks")]
        STT = 9,

        [XafDisplayName("Last Stock Assembly")]
        [ImageName("Stocks")]
        SAM = 10,

        [XafDisplayName("Last Stock Disassembly")]
        [ImageName("Stocks")]
        SDAM = 11,

        /// <summary>
        /// STA is 12, the last value; a stored 0 or anything above 12 names no member.
        /// </summary>
        [XafDisplayName("Last Stock Take Adjustment")]
        [ImageName("Stocks")]
        STA = 12
    }
}
