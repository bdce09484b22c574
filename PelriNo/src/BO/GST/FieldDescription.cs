/*
 * Lines of a VAT return form, grouped in lettered parts as the comments mark. Every part with
 * numbered lines ends with a member named by the bare letter whose label reads as a total; G, H, J
 * and L stand alone. No member has an explicit value, so they number 0 to 58 in declaration order,
 * and inserting one shifts every later stored value.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GST
{
    public enum FieldDescription
    {
        //Part-A
        [XafDisplayName("Sales/Receipts Private")]
        A1,
        [XafDisplayName("Sales to Government")]
        A2,
        [XafDisplayName("Zero Rated Sales/Receipts")]
        A3,
        [XafDisplayName("Exempt Sales/Receipts")]
        A4,
        /// <summary>
        /// A is 4, right after A1 to A4 at 0 to 3; each later total follows its own lines the same
        /// way, e.g. B is 7 after B1 at 5 and B2 at 6.
        /// </summary>
        [XafDisplayName("Total Sales/Receipts")]
        A,

        //Part-B
        [XafDisplayName("Sales/Receipts Private – Output Tax")]
        B1,
        [XafDisplayName("Sales to Government – Output Tax")]
        B2,
        [XafDisplayName("Total Output Tax Due")]
        B,

        //Part-C
        [XafDisplayName("Input Tax Carried from Previous Period")]
        C1,
        [XafDisplayName("Input Tax Deferred on Capital Goods exceeding 1M Previous Period")]
        C2,
        [XafDisplayName("Transitional Input Tax")]
        C3,
        [XafDisplayName("Presumptive Input Tax")]
        C4,
        [XafDisplayName("Others (Allowable Input Tax)")]
        C5,
        /// <summary>
        /// C's label matches G's except that G's ends with a space, so the two display names are
        /// not equal strings.
        /// </summary>
        [XafDisplayName("Total Allowable Input Tax")]
        C,

        //Part-D
        [XafDisplayName("Purchases Capital Goods (not exceeding 1M)")]
        D1,
        [XafDisplayName("Purchases Capital Goods (exceeding 1M)")]
        D2,
        [XafDisplayName("Domestic Purchase of Goods Other than Capital Goods")]
        D3,
        [XafDisplayName("Importation of Goods Other than Capital Goods")]
        D4,
        [XafDisplayName("Domestic Purchases of Service")]
        D5,
        [XafDisplayName("Services rendered by Non-residents")]
        D6,
        [XafDisplayName("Purchase not Qualified for Input Tax")]
        D7,
        [XafDisplayName("Other Purchases")]
        D8,
        /// <summary>
        /// D is 22, closing Part D's span from 14, so E1 starts at 23.
        /// </summary>
        [XafDisplayName("Total Current Purchases")]
        D,

        //Part E
        [XafDisplayName("Input Tax of Purchased Capital Goods (not exceeding 1M) ")]
        E1,
        [XafDisplayName("Input Tax of Purchased Capital Goods (exceeding 1M)")]
        E2,
        [XafDisplayName("Input Tax of Domestic Purchase of Goods Other than Capital Goods")]
        E3,
        [XafDisplayName("Input Tax of Importation of Goods Other than Capital Goods")]
        E4,
        [XafDisplayName("Input Tax of Domestic Purchases of Service")]
        E5,
        [XafDisplayName("Input Tax of Services rendered by Non-residents")]
        E6,
        [XafDisplayName("Input Tax of Other Purchases")]
        E7,
        [XafDisplayName("Total Available Input Tax")]
        E,

        //Part F
        [XafDisplayName("Input Tax on Purchases of Cap. Goods exceeding 1M (Deferred for the succeeding period)")]
        F1,
        [XafDisplayName("Input Tax on Sales to Govt. closed to expense")]
        F2,

        /// <summary>
        /// F2_1 to F2_4 are plain members in the same sequence, not nested under F2: F2 is 32, they
        /// take 33 to 36, and F3 follows at 37.
        /// </summary>
        [XafDisplayName("Input Tax Directly Attributable to Sales to Government")]
        F2_1,
        [XafDisplayName("Amount of Input Tax not directly Attributable (Sales to government)")]
        F2_2,
        [XafDisplayName("Total Input Tax Attributable to Sales to Government")]
        F2_3,
        [XafDisplayName("Standard Input Tax to Sales to Government")]
        F2_4,

        [XafDisplayName("Input Tax allocable to Exempt Sales")]
        F3,

        [XafDisplayName("Input Tax Directly Attributable to Exempt Sales")]
        F3_1,
        [XafDisplayName("Amount of Input Tax not directly Attributable (Exempt Sales)")]
        F3_2,
        [XafDisplayName("VAT Refund/TCC claimed")]
        F4,
        [XafDisplayName("Others (Deduction from Input VAT)")]
        F5,
        /// <summary>
        /// F is 42 and ends Part F, which has twelve members from F1 at 31, the underscore
        /// sub-lines included.
        /// </summary>
        [XafDisplayName("Total Deduction from Input Tax")]
        F,
        [XafDisplayName("Total Allowable Input Tax ")]
        G,
        /// <summary>
        /// G is 43 and H is 44, with no numbered lines before either.
        /// </summary>
        [XafDisplayName("Net VAT Payable")]
        H,

        //Part-I
        [XafDisplayName("Monthly VAT Payments")]
        I1,
        [XafDisplayName("Creditable VAT Withheld")]
        I2,
        [XafDisplayName("Advance Payments for Sugar and Flour Industries")]
        I3,
        [XafDisplayName("VAT Withheld on Sales to Government")]
        I4,
        [XafDisplayName("VAT paid in return previously filed (if amended return)")]
        I5,
        [XafDisplayName("Advance Payments made (BIR Form No. 0605)")]
        I6,
        [XafDisplayName("Others (Tax Credits/Payments)")]
        I7,
        [XafDisplayName("Total Tax Credits/Payments")]
        I,

        [XafDisplayName("Tax Still Payable/(Overpayment)")]
        J,

        //PART K
        [XafDisplayName("Surcharge")]
        K1,
        [XafDisplayName("Interest")]
        K2,
        [XafDisplayName("Compromise")]
        K3,
        [XafDisplayName("Total Penalties")]
        K,
        /// <summary>
        /// L is 58, the last of 59 members; a stored value above 58 names no member.
        /// </summary>
        [XafDisplayName("Total Amount Payable/(Overpayment)")]
        L
    }
}
