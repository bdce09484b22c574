/*
 * Holds the shared enumerations for transaction categories, user-defined field types, posting line
 * types and tax codes. TaxDescriptionSG is the one enum here with extra metadata: each code other
 * than NA carries a Category and Description from System.ComponentModel, a caption through
 * XafDisplayName, and an IsOutputTax flag. That flag is true on every member in the Supplies
 * category and false on every member in the Purchases category, so the flag and the category
 * always agree. Captions only change what XAF shows the user; the member names and numbers stay as
 * declared.
 */
using DevExpress.ExpressApp.DC;
using System;
using System.ComponentModel;

namespace PelriNo.Common
{
    #region "TransactionCategory"

    /// <summary>
    /// No values are given, so Purchase is 0, Supply 1 and Service 2; adding a member before
    /// Service changes Service's number.
    /// </summary>
    public enum TransactionCategory
    {
        Purchase, Supply, Service
    }

    #endregion

    #region "UDF Type"

    /// <summary>
    /// Values are set explicitly from 0 to 5, so reordering the members does not change their
    /// numbers.
    /// </summary>
    public enum UDFType
    {
        Text = 0,
        Numeric = 1,
        Money = 2,
        Boolean = 3,
        Date = 4,
        Picture = 5,
    }
    #endregion

    #region "TranxType"

    /// <summary>
    /// Every member has an explicit number from 0 to 14; a new member needs an unused number, since
    /// C# lets two names share one value without complaint.
    /// </summary>
    public enum TranxType
    {
        None = 0,
        GL = 1,
        BankCharges = 2,
        GSTGL = 3,
        TransactionGST = 4,
        DetailGL = 5,
        AR = 6,
        AP = 7,
        ForexGL = 8,
        /// <summary>
        /// OB keeps its short name in code while XAF shows the caption Opening Balance to the user.
        /// </summary>
        [XafDisplayName("Opening Balance")]
        OB = 9,
        NonSufficientFunds = 10,
        Sales = 11,
        Purchase = 12,
        Stocks = 13,
        DeferredVAT = 14,
    }
    #endregion

    #region TaxDescriptionSG

    /// <summary>
    /// Members are numbered implicitly in declaration order, from NA as 0 through TXRE as 21, so
    /// inserting or moving a member renumbers every code after it.
    /// </summary>
    public enum TaxDescriptionSG {
        /// <summary>
        /// NA has only the N/A caption, with no category, description or IsOutputTax flag, so code
        /// reading those attributes finds none on it.
        /// </summary>
        [XafDisplayName("N/A")]
        NA,

        /// <summary>
        /// The supply codes, from SR down to OS (values 1 to 8), are all flagged IsOutputTax(true)
        /// and grouped under Supplies.
        /// </summary>
        [IsOutputTax(true)]
        [Category("Supplies"), Description("Local supply of goods and services")]
        [XafDisplayName("Local supply of goods and services")]
        SR,

        [IsOutputTax(true)]
        [Category("Supplies"), Description("Local supply of prescribed goods (i.e.mobile phones, memory cards and off - the - shelf software) subject to customer accounting")]
        [XafDisplayName("Local supply of prescribed goods (i.e.mobile phones, memory cards and off - the - shelf software) subject to customer accounting")]
        SRCAS,

        [IsOutputTax(true)]
        [Category("Supplies"),
            Description("Local supply of prescribed goods (i.e.mobile phones, memory cards and off - the - shelf software), where under Customer Accounting, the GST - registered customer is required to account for the supply on behalf of the supplier")]
        [XafDisplayName("Local supply of prescribed goods (i.e.mobile phones, memory cards and off - the - shelf software), where under Customer Accounting, the GST - registered customer is required to account for the supply on behalf of the supplier")]
        SRCAC,

        [IsOutputTax(true)]
        [Category("Supplies")]
        [Description("Supplies involving goods for export or provision of international services")]
        [XafDisplayName("Supplies involving goods for export or provision of international services")]
        ZR,

        [IsOutputTax(true)]
        [Category("Supplies"), Description("Specific categories of exempt supplies listed in Regulation 33 of the GST (General) Regulations")]
        [XafDisplayName("Specific categories of exempt supplies listed in Regulation 33 of the GST (General) Regulations")]
        ES33,

        [IsOutputTax(true)]
        [Category("Supplies"), Description("Exempt supplies other than those listed in Regulation 33 of the GST (General) Regulations")]
        [XafDisplayName("Exempt supplies other than those listed in Regulation 33 of the GST (General) Regulations")]
        ESN33,

        [IsOutputTax(true)]
        [Category("Supplies"), Description("Supplies required to be reported under the GST legislation")]
        [XafDisplayName("Supplies required to be reported under the GST legislation")]
        DS,

        [IsOutputTax(true)]
        [Category("Supplies"), Description("Supplies outside the scope of the GST Act")]
        [XafDisplayName("Supplies outside the scope of the GST Act")]
        OS,

        /// <summary>
        /// The purchase codes, from TX down to TXRE (values 9 to 21), are all flagged
        /// IsOutputTax(false) and grouped under Purchases.
        /// </summary>
        [IsOutputTax(false)]
        [Category("Purchases"), Description("Purchases from GST-registered suppliers that are subject to GST")]
        [XafDisplayName("Purchases from GST-registered suppliers that are subject to GST")]
        TX,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Local purchases of prescribed goods subject to customer accounting")]
        [XafDisplayName("Local purchases of prescribed goods subject to customer accounting")]
        TXCA,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Purchases from GST-registered suppliers that are subject to GST at 0%")]
        [XafDisplayName("Purchases from GST-registered suppliers that are subject to GST at 0%")]
        ZP,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("GST paid to Singapore Customs on the import of goods into Singapore")]
        [XafDisplayName("GST paid to Singapore Customs on the import of goods into Singapore")]
        IM,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Imports where the GST payable is suspended")]
        [XafDisplayName("Imports where the GST payable is suspended")]
        ME,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Imports where the GST is suspended until the filing of the GST return")]
        [XafDisplayName("Imports where the GST is suspended until the filing of the GST return")]
        IGDS,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Purchases where GST is incurred but is specifically not claimable")]
        [XafDisplayName("Purchases where GST is incurred but is specifically not claimable")]
        BL,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Purchases from non-GST registered suppliers")]
        [XafDisplayName("Purchases from non-GST registered suppliers")]
        NR,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Purchases specifically exempted from GST")]
        [XafDisplayName("Purchases specifically exempted from GST")]
        EP,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Supplies outside the scope of the GST Act")]
        [XafDisplayName("Supplies outside the scope of the GST Act")]
        OP,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Purchases from GST-registered suppliers that are subject to GST and are directly attributable to the making of Regulation 33 exempt supplies")]
        [XafDisplayName("Purchases from GST-registered suppliers that are subject to GST and are directly attributable to the making of Regulation 33 exempt supplies")]
        TXESS,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Purchases from GST-registered suppliers that are subject to GST and are directly attributable to the making of Nonregulation 33 exempt supplies")]
        [XafDisplayName("Purchases from GST-registered suppliers that are subject to GST and are directly attributable to the making of Nonregulation 33 exempt supplies")]
        TXN33,

        [IsOutputTax(false)]
        [Category("Purchases"), Description("Purchases from GST-registered suppliers that are subject to GST and are attributable to the making of both taxable and exempt supplies")]
        [XafDisplayName("Purchases from GST-registered suppliers that are subject to GST and are attributable to the making of both taxable and exempt supplies")]
        TXRE,
    }
    #endregion

    #region ZRTaxClass
    /// <summary>
    /// Tax Class for Singapore ZR Tax Code
    /// </summary>
    public enum ZRTaxClass
    {
        /// <summary>
        /// Values are explicit: 0, 2 and 3, with no member for 1, so casting 1 to ZRTaxClass yields
        /// an unnamed value.
        /// </summary>
        [XafDisplayName("N/A")]
        NonApplicable = 0,
        [XafDisplayName("Local Supply")]
        LocalSupply = 2,
        [XafDisplayName("Export Supply")]
        ExportSupply = 3,
    }
    #endregion
}
