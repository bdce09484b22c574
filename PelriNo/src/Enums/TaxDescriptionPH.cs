/*
 * Tax codes with explicit values 0 to 22, NA first. Sales and purchase codes are interleaved
 * rather than grouped. Captions naming sales or receipts sit at 1, 2, 8, 9, 11 and 16 to 19, while
 * those naming purchases sit at 3, 4, 6, 10 and 12 to 15. Telling the two sides apart therefore
 * needs a list of members, not a numeric range.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;

namespace PelriNo.Enums
{
    public enum TaxDescriptionPH
    {
        [XafDisplayName("N/A")]
        NA = 0,

        [XafDisplayName("Vatable Sales/Receipt - Private")]
        SR_SP = 1,

        [XafDisplayName("Sales to Government")]
        SR_SG = 2,

        [XafDisplayName("Purchase of Capital Goods")]
        SR_PCG = 3,

        [XafDisplayName("Domestic Purchases of Goods other than Capital Goods")]
        SR_PNCD = 4,

        [XafDisplayName("Importation of Goods other than Capital Goods")]
        SR_PNCI = 5,

        [XafDisplayName("Domestic Purchases of Services")]
        SR_PSD = 6,

        [XafDisplayName("Services rendered by Non-Residents")]
        SR_PSI = 7,

        [XafDisplayName("Zero Rated Sales/Receipts")]
        ZR_S = 8,

        [XafDisplayName("Exempt Sales/Receipts")]
        EX_S = 9,

        [XafDisplayName("Purchases not Qualified for Input Tax")]
        ZR_P = 10,

        [XafDisplayName("Out-of-scope Sales/Receipts")]
        OS = 11,

        [XafDisplayName("Out-of-scope Purchases")]
        OP = 12,

        [XafDisplayName("Exempt Purchases")]
        EX_P = 13,

        [XafDisplayName("Purchases not Qualified for Input Tax (Services)")]
        ZR_PS = 14,

        [XafDisplayName("Exempt Purchases (Importation of Goods)")]
        EX_PI = 15,

        [XafDisplayName("Vatable Sales/Receipt - Private (Services)")]
        SR_SPS = 16,

        [XafDisplayName("Sales to Government (Services)")]
        SR_SGS = 17,

        [XafDisplayName("Exempt Sales/Receipts")]
        EX_SS = 18,

        [XafDisplayName("Zero Rated Sales/Receipts (Services)")]
        ZR_SS = 19,
        /// <summary>
        /// ERT, Freight and Payment have no XafDisplayName, unlike every member above them.
        /// </summary>
        ERT = 20,
        Freight = 21,
        Payment = 22,
    }

}
