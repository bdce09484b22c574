/*
 * Tax codes with explicit values 0 to 11, NA first. Going by the captions, the codes split into a
 * purchase side and a supply side. That split lives only in the captions and the numbering, since
 * no attribute here flags output tax.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;

namespace PelriNo.Enums
{
    public enum TaxDescriptionMV
    {
        [XafDisplayName("N/A")]
        NA = 0,

        /// <summary>
        /// Codes 1 to 6, IM through EP, have captions about imports, purchases or capital
        /// expenditure.
        /// </summary>
        [XafDisplayName("GST incurred for import of goods")]
        IM = 1,

        [XafDisplayName("GST on Capital Expenditure")]
        GCE = 2,

        [XafDisplayName("Purchase from GST-registered supplier with no GST incurred (e.g. zero rated supplies)")]
        ZP = 3,

        [XafDisplayName("General Goods and Services Purchased for a business")]
        GIPTX = 4,

        [XafDisplayName("Purchase of Tourisum related good or a service")]
        TGSTIP = 5,

        [XafDisplayName("Purchases exempted from GST e.g. financial services")]
        EP = 6,

        /// <summary>
        /// Codes 7 to 11, ZR through OS, have captions about supplies or sales.
        /// </summary>
        [XafDisplayName("Zero-rated supplies")]
        ZR = 7,

        [XafDisplayName("Standard-rated supplied with GST charged")]
        SR = 8,

        [XafDisplayName("Sales of Tourisum related goods or services. (The sales made from tourist establishments)")]
        TGSTST = 9,

        [XafDisplayName("Exempt supplies under GST")]
        ES = 10,

        [XafDisplayName("Out-of-scope supplies includes the sale of rights acquired through an agreement")]
        OS = 11,
    }
}
