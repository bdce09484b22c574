/*
 * Four tax codes with explicit values 0 to 3, each shown through its XafDisplayName caption.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;

namespace PelriNo.Enums
{
    public enum TaxDescriptionLK
    {
        [XafDisplayName("N/A")]
        NA = 0,

        [XafDisplayName("Value Added Tax")]
        VAT = 1,

        [XafDisplayName("Nation Building Tax")]
        NBT = 2,

        [XafDisplayName("Zero Rated Tax")]
        ZR = 3,
    }
    
}
