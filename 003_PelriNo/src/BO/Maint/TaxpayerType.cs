using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Starts at 1 like TaxpayerClassification, leaving zero without a member.
    /// </summary>
    public enum TaxpayerType
    {
        [XafDisplayName("Non-VAT")] NonVAT = 1,
        VAT = 2
    }
}
