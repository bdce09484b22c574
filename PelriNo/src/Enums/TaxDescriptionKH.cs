/*
 * Tax codes with explicit values 0 to 7, NA first. Each member carries an XafDisplayName caption,
 * such as Standard rated Imports for IM, so editing a caption changes only what users see, not the
 * name or number.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;

namespace PelriNo.Enums
{
    public enum TaxDescriptionKH
    {
        [XafDisplayName("N/A")]
        NA = 0,

        [XafDisplayName("Non-Taxable or Non-Creditable Purchases")]
        OP = 1,

        [XafDisplayName("Non-Taxable Sales")]
        OS = 2,

        [XafDisplayName("Standard rated Local Purchases")]
        TX = 3,

        [XafDisplayName("Standard rated Imports")]
        IM = 4,

        [XafDisplayName("Zero Exports")]
        ZRE = 5,

        [XafDisplayName("Standard rated Sales of Goods")]
        SRG = 6,

        [XafDisplayName("Standard rated Sales of Services")]
        SRS= 7,
    }
}
