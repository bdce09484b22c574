/*
 * Tax-inclusive pricing modes, values 1 to 5: inclusive or exclusive, reuse of the last saved
 * choice, or allowing only one of the two.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GST
{
    public enum TaxInclusiveType
    {
        [XafDisplayName("Tax Inclusive")]
        TaxInclusive = 1,

        [XafDisplayName("Tax Exclusive")]
        TaxExclusive = 2,

        [XafDisplayName("Follow Last Saving")]
        FollowLastSaving = 3,

        [XafDisplayName("Only Allow Tax Inclusive")]
        OnlyTaxInclusive = 4,

        [XafDisplayName("Only Allow Tax Exclusive")]
        OnlyTaxExclusive = 5,
    }
}
