using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Numbering starts at 1, so a default zero value matches no member.
    /// </summary>
    public enum TaxpayerClassification
    {
        [XafDisplayName("Non-Individual")] NonIndividual = 1,
        Individual = 2
    }
}
