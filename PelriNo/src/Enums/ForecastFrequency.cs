/*
 * Frequencies run 0 for OneTime to 7 for Yearly in order, and Single is set to 8. Two of the
 * frequencies get hyphenated captions.
 */
using DevExpress.ExpressApp.DC;
using System;

namespace PelriNo.Enums
{
    public enum ForecastFrequency
    {
        OneTime,
        Daily,
        Weekly,
        [XafDisplayName("Bi-Weekly")]
        BiWeekly,
        Monthly,
        Quarterly,
        [XafDisplayName("Half-Yearly")]
        HalfYearly,
        Yearly,
        Single = 8,
    }
}
