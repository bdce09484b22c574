/*
 * Cash rounding choices, each with an XAF image and caption. RoundTo1C is set to 3, the next
 * number anyway after NoRounding at 2, and it has no image or caption.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.Enums
{
    public enum CashRoundingStrategy
    {
        [ImageNameAttribute("Cashier-Delay")]
        [XafDisplayName("Follow Last Saving")]
        LastSaving,

        [ImageNameAttribute("Cashier-Ok")]
        [XafDisplayName("Rounding")]
        Rounding,

        [ImageNameAttribute("Cashier-Remove")]
        [XafDisplayName("No Rounding")]
        NoRounding,
        RoundTo1C = 3,
    }
}
