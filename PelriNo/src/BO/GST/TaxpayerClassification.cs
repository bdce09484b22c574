/*
 * Taxpayer classification, 1 or 2; Individual has no display name.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GST
{
    public enum TaxpayerClassification
    {
        [XafDisplayName("Non-Individual")]
        NonIndividual = 1,

        Individual = 2
    }
}
