/*
 * Defines the tax codes a transaction can be tagged with, each held as a fixed integer and
 * decorated with metadata for display. Every member except NA pairs an IsOutputTax flag with a
 * Category, and the two agree in every case shown: true goes with "Supplies" and false with
 * "Purchases". XafDisplayName gives the caption shown for each value, while Category and
 * Description come from System.ComponentModel. Members 26 through 46 carry no Description, so any
 * code that reads that attribute finds none on them and has only the display name to go on.
 */
using DevExpress.Xpo;
using System.ComponentModel;
using DevExpress.ExpressApp.DC;

namespace PelriNo.Common
{
    /// <summary>
    /// Explicit values run from 0 to 76 without gaps or repeats. Purchase and supply codes are
    /// interleaved rather than kept in separate ranges, so a numeric bound cannot tell the two
    /// sides apart; the IsOutputTax flag or Category has to be read instead. Wherever a value is
    /// stored or compared as its integer, renumbering an existing member would make that stored
    /// integer name a different code, so the existing numbers need to stay as they are and new
    /// codes go after 76.
    /// </summary>
    public enum TaxDescription
    {
        /// <summary>
        /// Zero is the default value of any field of this enum type, so a tax code that was never
        /// set reads as NA. NA has no IsOutputTax or Category, so it sits on neither side, and a
        /// lookup of either attribute on it finds nothing.
        /// </summary>
        [XafDisplayName("N/A")]
        NA = 0,

        /// <summary>
        /// Values 1 through 13 form the first block, and every one is flagged false and filed under
        /// Purchases.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchases with GST incurred and directly attributable to taxable supplies")]
        [XafDisplayName("Purchases with GST incurred and directly attributable to taxable supplies")]
        TX = 1,


        /// <summary>
        /// The blank line between the attributes and the member changes nothing: the attributes
        /// still apply to IM.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Import of goods with GST incurred. (By referring Customs Form No. 1 (K1),and/or other reference documents)")]
        [XafDisplayName("Import of goods with GST incurred. (By referring Customs Form No. 1 (K1),and/or other reference documents)")]

        IM = 2,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Imports under special scheme with no GST incurred (e.g. Approved Trader Scheme, ATMS Scheme)")]
        [XafDisplayName("Imports under special scheme with no GST incurred (e.g. Approved Trader Scheme, ATMS Scheme)")]
        IS = 3,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchases with GST incurred but not claimable (Disallowance of Input Tax) (e.g. medical expenses for staff)")]
        [XafDisplayName("Purchases with GST incurred but not claimable (Disallowance of Input Tax) (e.g. medical expenses for staff)")]
        BL = 4,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase from non GST-registered supplier with no GST incurred")]
        [XafDisplayName("Purchase from non GST-registered supplier with no GST incurred")]
        NR = 5,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase from GST-registered supplier with subject to GST other than standard rate. Example, zero-rate, relief, disregard and exempt supply")]
        [XafDisplayName("Purchase from GST-registered supplier with subject to GST other than standard rate. Example, zero-rate, relief, disregard and exempt supply")]
        ZP = 6,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchases exempted from GST (e.g. purchase of residential property or financial services)")]
        [XafDisplayName("Purchases exempted from GST (e.g. purchase of residential property or financial services)")]
        EP = 7,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase transactions which is out of the scope of GST legislation (e.g. purchase of goods overseas)")]
        [XafDisplayName("Purchase transactions which is out of the scope of GST legislation (e.g. purchase of goods overseas)")]
        OP = 8,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("GST incurred directly attributable to incidental exempt supplies")]
        [XafDisplayName("GST incurred directly attributable to incidental exempt supplies")]
        TXE43 = 9,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase with GST incurred directly attributable to exempt supplies, and only applicable for partially exempt trader/mixed supplier. (Note: Rename of TX-N43)")]
        [XafDisplayName("Purchase with GST incurred directly attributable to exempt supplies, and only applicable for partially exempt trader/mixed supplier. (Note: Rename of TX-N43)")]
        TXN43 = 10,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase with GST incurred that is not directly attributable to taxable or exempt supplies. (Applicable for partially exempt trader / mixed supplier only)")]
        [XafDisplayName("Purchase with GST incurred that is not directly attributable to taxable or exempt supplies. (Applicable for partially exempt trader / mixed supplier only)")]
        TXRE = 11,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase transactions which disregarded under GST legislation (e.g. purchase within GST group legislation)")]
        [XafDisplayName("Purchase transactions which disregarded under GST legislation (e.g. purchase within GST group legislation)")]
        GP = 12,

        /// <summary>
        /// AP closes the opening purchase block at 13. Supply codes start at the next value, 14.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Any adjustment made to Input Tax (e.g. Bad Debt Relief, Debit Note & other input tax adjustment)")]
        [XafDisplayName("Any adjustment made to Input Tax (e.g. Bad Debt Relief, Debit Note & other input tax adjustment)")]
        AP = 13,

        /// <summary>
        /// Values 14 through 23 are all flagged true and filed under Supplies. This is the first
        /// supply block, but not the only one.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Standard-rated supplies with GST charged")]
        [XafDisplayName("Standard-rated supplies with GST charged")]
        SR = 14,
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Zero-rated supplies")]
        [XafDisplayName("Zero-rated supplies")]
        ZR = 15,

        /// <summary>
        /// ES43 and ESN43 are separate supply codes with adjacent values 16 and 17. Code that tests
        /// for one of them does not match the other, and neither matches the plain ES at 20.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Incidental exempt supplies under GST legislations. (Note: Replace ES43)")]
        [XafDisplayName("Incidental exempt supplies under GST legislations. (Note: Replace ES43)")]
        ES43 = 16,
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Non incidental Exempt supplies")]
        [XafDisplayName("Non incidental Exempt supplies")]
        ESN43 = 17,
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Deemed supplies (e.g. transfer or disposal of business assets without consideration)")]
        [XafDisplayName("Deemed supplies (e.g. transfer or disposal of business assets without consideration)")]
        DS = 18,
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Out-of-scope supplies")]
        [XafDisplayName("Out-of-scope supplies")]
        OS = 19,
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Exempt supplies under GST")]
        [XafDisplayName("Exempt supplies under GST")]
        ES = 20,
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Relief supplies under GST")]
        [XafDisplayName("Relief supplies under GST")]
        RS = 21,
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Disregarded supplies under GST legislations")]
        [XafDisplayName("Disregarded supplies under GST legislations")]
        GS = 22,
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Any adjustment made to Output Tax (e.g :Longer period adjustment, Bad Debt recover, outstanding invoice more than 6 months & other output tax adjustments)")]
        [XafDisplayName("Any adjustment made to Output Tax (e.g :Longer period adjustment, Bad Debt recover, outstanding invoice more than 6 months & other output tax adjustments)")]
        AS = 23,
        /// <summary>
        /// STI returns to the purchase side right after the supply block ends at 23. A test such as
        /// value &gt;= 14 would therefore wrongly treat 24 as a supply.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Expenses with Simplified Tax Invoice (e.g. Maximum of Input Tax to be claimed must not exceed RM30.00)")]
        [XafDisplayName("Expenses with Simplified Tax Invoice (e.g. Maximum of Input Tax to be claimed must not exceed RM30.00)")]

        STI = 24,
        /// <summary>
        /// IMS, at 25, is also a purchase code. That makes 24 and 25 two purchase codes sitting
        /// between two runs of supply codes.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("GST incurred for import of services")]
        [XafDisplayName("GST incurred for import of services")]
        IMS = 25,
        /// <summary>
        /// ZDA begins the run from 26 to 46 that has no Description attribute. Here the display
        /// name is listed before the flag. Attribute order has no effect, because reflection finds
        /// each attribute by its type.
        /// </summary>
        [XafDisplayName("Supply of goods from Malaysia to Designated Area (Pulau Langkawi, Labuan, & Pulau Tioman) which are subject to zero rated supplies. (By referring Customs Form No. 2 (K2), and/or other reference documents)")]
        [IsOutputTax(true)]
        [Category("Supplies")]
        ZDA = 26,
        /// <summary>
        /// RP through NP, values 27 to 33, are purchase codes. SRJS at 34 breaks the run.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [XafDisplayName("Relief Purchase under GST legislations. (e.g: purchase of RON 95 petrol & Diesel)")]
        RP = 27,
        [IsOutputTax(false)]
        [Category("Purchases")]
        [XafDisplayName("Purchase under Flat Rate Scheme")]
        TXFRS = 28,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [XafDisplayName("GST incurred and choose not to claim the input tax")]
        TXNC = 29,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [XafDisplayName("Input tax allowed on the acquisition of goods or services by local authority or statutory body")]
        TXER = 30,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [XafDisplayName("Import of goods with GST incurred for a capital goods acquisition")]
        IMCG = 31,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [XafDisplayName("Import of goods with GST incurred that is not directly attributable to taxable or exempt supplies (Residual input tax)")]
        IMRE = 32,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [XafDisplayName("Matters to be treated as neither a purchase of goods nor a purchase of services, and no GST incurred")]
        NP = 33,

        /// <summary>
        /// SRJS and TXJS are matching supply and purchase codes for the same scheme, with adjacent
        /// values 34 and 35 on opposite sides.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Supplies under Approved Jeweller Scheme (AJS)")]
        SRJS = 34,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [XafDisplayName("Purchase under Approved Jeweller Scheme (AJS)")]
        TXJS = 35,

        /// <summary>
        /// OSER through ESDCA, values 36 to 46, are all supply codes. ESDCA is the last member
        /// without a Description.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Out-of-scope supplies for Enforcement and Regulatory functions")]
        OSER = 36,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Out-of-scope supplies between overseas country with other overseas country")]
        OSOV = 37,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Matters to be treated as neither a supply of goods nor a supply of services, and no GST chargeable")]
        NS = 38,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Standard-rated supplies under Margin Scheme")]
        SRMS = 39,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Local supply of goods or services which are subject to zero rated supplies")]
        ZRL = 40,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Out-of-scope supplies made outside Malaysia which will be taxable if made in Malaysia")]
        OSTXM = 41,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Supplies with no tax chargeable")]
        NTX = 42,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("The value of a taxable capital assets of the businesses which they are supplied or to be supplied for the furtherance of business.")]
        SRDCA = 43,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Supplies made by a recipient in accordance with Approved Trader Manufacturer Scheme (ATMS) where self-recipient accounting is made by recipient under section 72 of the Act.")]
        DSATS = 44,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("Supplies of imported services where reverse charge mechanism is made by recipient.")]
        DSIMS = 45,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [XafDisplayName("The value of an exempted capital assets of the businesses which they are supplied or to be supplied for the furtherance of business.")]
        ESDCA = 46,

        /// <summary>
        /// SR0 brings back the Description attribute. It is a distinct value, so code that matches
        /// SR at 14 does not match SR0 at 47, even though the display text differs only by the
        /// rate.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Standard-rated supplies with 0% GST charged")]
        [XafDisplayName("Standard-rated supplies with 0% GST charged")]
        SR0 = 47,
        /// <summary>
        /// TX0 relates to TX (1) the way SR0 relates to SR. A check for TX does not catch TX0 at
        /// 48.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchases with 0% GST incurred and directly attributable to taxable supplies")]
        [XafDisplayName("Purchases with 0% GST incurred and directly attributable to taxable supplies")]
        TX0 = 48,

        /// <summary>
        /// From 49 on, the display texts name sales and service tax. ST and SVT, at 49 and 50,
        /// start on the supply side.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax (SST)")]
        [XafDisplayName("Sales Tax (SST)")]
        ST = 49,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Service Tax (SST)")]
        [XafDisplayName("Service Tax (SST)")]
        SVT = 50,

        /// <summary>
        /// PT and ESVT, at 51 and 52, are the purchase-side pair that follows ST and SVT.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase Tax (SST)")]
        [XafDisplayName("Purchase Tax (SST)")]
        PT = 51,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Expenses Service Tax (SST)")]
        [XafDisplayName("Expenses Service Tax (SST)")]
        ESVT = 52,

        /// <summary>
        /// STGEX through STPC5, values 53 to 63, are supply codes. The schedule C items are
        /// numbered in order, so item n maps to 58 + n. For example, item 3 gives 61, which is
        /// STPC3.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Goods Exempted From Tax)")]
        [XafDisplayName("Sales Tax(Goods Exempted From Tax)")]
        STGEX = 53,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Export)")]
        [XafDisplayName("Sales Tax(Export)")]
        STEP = 54,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Designated Area)")]
        [XafDisplayName("Sales Tax(Designated Area)")]
        STDA = 55,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Special Area)")]
        [XafDisplayName("Sales Tax(Special Area)")]
        STSA = 56,

        /// <summary>
        /// STPA and STPB, at 57 and 58, sit just below the schedule C items. The 58 + n rule covers
        /// only items 1 to 5, which land on 59 to 63.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Persons Exempted From Payment Of Tax-Schedule A)")]
        [XafDisplayName("Sales Tax(Persons Exempted From Payment Of Tax-Schedule A)")]
        STPA = 57,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Persons Exempted From Payment Of Tax-Schedule B)")]
        [XafDisplayName("Sales Tax(Persons Exempted From Payment Of Tax-Schedule B)")]
        STPB = 58,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.1)")]
        [XafDisplayName("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.1)")]
        STPC1 = 59,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.2)")]
        [XafDisplayName("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.2)")]
        STPC2 = 60,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.3)")]
        [XafDisplayName("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.3)")]
        STPC3 = 61,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.4)")]
        [XafDisplayName("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.4)")]
        STPC4 = 62,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.5)")]
        [XafDisplayName("Sales Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.5)")]
        STPC5 = 63,


        /// <summary>
        /// PTEX through PTPC5, values 64 to 69, are purchase codes. Schedule C item n here maps to
        /// 64 + n, which is always 6 above its sales counterpart. For example, STPC1 is 59 and
        /// PTPC1 is 65.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase Tax(Goods Exempted From Tax)")]
        [XafDisplayName("Purchase Tax(Goods Exempted From Tax)")]
        PTEX = 64,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.1)")]
        [XafDisplayName("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.1)")]
        PTPC1 = 65,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.2)")]
        [XafDisplayName("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.2)")]
        PTPC2 = 66,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.3)")]
        [XafDisplayName("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.3)")]
        PTPC3 = 67,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.4)")]
        [XafDisplayName("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.4)")]
        PTPC4 = 68,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.5)")]
        [XafDisplayName("Purchase Tax(Persons Exempted From Payment Of Tax-Schedule C Item No.5)")]
        PTPC5 = 69,

        /// <summary>
        /// STU, SVTU and SVTD, values 70 to 72, go back to the supply side after the purchase block
        /// that ends at 69.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Sales Tax (SST) – Goods For Own Used/Disposed")]
        [XafDisplayName("Sales Tax (SST) – Goods For Own Used/Disposed")]
        STU = 70,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Service Tax (SST) – Service For Own Use")]
        [XafDisplayName("Service Tax (SST) – Service For Own Use")]
        SVTU = 71,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Service Tax With Payment Basis (SST)")]
        [XafDisplayName("Service Tax With Payment Basis (SST)")]
        SVTD = 72,

        /// <summary>
        /// SVTE is flagged false and filed under Purchases. SVTDE at 76 has nearly the same wording
        /// but sits on the supply side, so the two differ in which side they belong to as well as
        /// in value.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Exemption From Payment Of Service Tax Under The Service Tax (Persons Exempted From Payment Of Tax) Order 2018")]
        [XafDisplayName("Exemption From Payment Of Service Tax Under The Service Tax (Persons Exempted From Payment Of Tax) Order 2018")]
        SVTE = 73,


        /// <summary>
        /// IMSVTE and IMSVT, at 74 and 75, are the last purchase codes. Each is flagged false and
        /// filed under Purchases, like SVTE just above.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Service Tax(Imported Services Exempted)")]
        [XafDisplayName("Service Tax(Imported Services Exempted)")]
        IMSVTE = 74,

        [IsOutputTax(false)]
        [Category("Purchases")]
        [Description("Service Tax(Imported Services)")]
        [XafDisplayName("Service Tax(Imported Services)")]
        IMSVT = 75,

        /// <summary>
        /// SVTDE holds the highest value, 76. A code appended after it would take 77, and it needs
        /// both an IsOutputTax flag and a matching Category, because every member but NA has that
        /// pair.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Exemption From Payment Of Service Tax Under The Service Tax (Persons Exempted From Payment Of Tax) Order 2018 (By Payment Basis)")]
        [XafDisplayName("Exemption From Payment Of Service Tax Under The Service Tax (Persons Exempted From Payment Of Tax) Order 2018 (By Payment Basis)")]
        SVTDE = 76,
    }
}
