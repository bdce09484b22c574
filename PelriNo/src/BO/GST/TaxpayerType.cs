/*
 * Taxpayer VAT status, stored as 1 for NonVAT or 2 for VAT.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GST
{
    public enum TaxpayerType
    {
        [XafDisplayName("Non-VAT")]
        NonVAT = 1,

        VAT = 2
    }
}
