/*
 * Default exchange-rate choices, purchase or sales, each also available by date; values are
 * implicit from Purchase at 0.
 */
using DevExpress.ExpressApp.DC;
using System.ComponentModel;

namespace PelriNo.BO.GL
{
    public enum RateType
    {
        [XafDisplayName("Default Purchase && Payment Rate")]
        Purchase,
        [XafDisplayName("Default Sales && Receipt Rate")]
        Sales,
        [XafDisplayName("Default Purchase && Payment Rate By Date")]
        PurchaseDate,
        [XafDisplayName("Default Sales && Receipt Rate By Date")]
        SalesDate,
        /// <summary>
        /// NONE is 4, the last value, and Browsable(false) hides it from UI editors.
        /// </summary>
        [Browsable(false)]
        NONE
    }
}
