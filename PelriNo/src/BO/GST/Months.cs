/*
 * Periods of one to twelve months; each value equals its month count, so casting to int gives the
 * number of months directly, e.g. (int)Month6 is 6.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GST
{
    public enum Months
    {
        [XafDisplayName("1 Month")]
        Month1 = 1,

        [XafDisplayName("2 Months")]
        Month2 = 2,

        [XafDisplayName("3 Months")]
        Month3 = 3,

        [XafDisplayName("4 Months")]
        Month4 = 4,

        [XafDisplayName("5 Months")]
        Month5 = 5,

        [XafDisplayName("6 Months")]
        Month6 = 6,

        [XafDisplayName("7 Months")]
        Month7 = 7,

        [XafDisplayName("8 Months")]
        Month8 = 8,

        [XafDisplayName("9 Months")]
        Month9 = 9,

        [XafDisplayName("10 Months")]
        Month10 = 10,

        [XafDisplayName("11 Months")]
        Month11 = 11,

        /// <summary>
        /// Month12 is labelled "1 Year" instead of "12 Months".
        /// </summary>
        [XafDisplayName("1 Year")]
        Month12 = 12,
    }
}
