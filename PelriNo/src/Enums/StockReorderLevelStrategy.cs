/*
 * ByStock is 0 and ByLocation is 1, both with captions; EnteredQuantity is set to 2 and has no
 * caption.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.Enums
{
    public enum StockReorderLevelStrategy
    {
        [XafDisplayName("By Stock")]
        ByStock,
        [XafDisplayName("By Stock Location")]
        ByLocation,
        EnteredQuantity = 2,
    }
}
