/*
 * Shared enums and string constants: account types, billing cycles, column fixing sides, editor
 * control kinds, costing methods, action container names and categories. Each enum sets explicit
 * values, so the numbers stay fixed when members are added or moved.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.Common
{
    /// <summary>
    /// Values 1 to 17 carry upper-case captions, income and expense items first with LESS and ADD
    /// prefixes, then asset, liability and equity items; 18 to 23 carry no caption.
    /// </summary>
    public enum AccType
    {
        [XafDisplayName("SALES")]
        INC = 1,
        [XafDisplayName("SALES ADJUSTMENT")]
        INA = 2,
        [XafDisplayName("LESS: COST OF SALES")]
        COG = 3,
        [XafDisplayName("ADD: OTHER INCOME")]
        OTI = 4,
        [XafDisplayName("LESS: EXPENSES")]
        EXP = 5,
        [XafDisplayName("LESS: TAXATION")]
        TAX = 6,
        [XafDisplayName("ADD: EXTRA ORDINARY INCOME")]
        EOI = 7,  //Extra Ordinary Income
        [XafDisplayName("ADD: EXTRA ORDINARY EXPENSES")]
        EOE = 8,  //Extra Ordinary Expenses
        [XafDisplayName("APPROPRIATION ACCOUNT")]
        APP = 9,
        [XafDisplayName("FIXED ASSETS")]
        BFA = 10,
        [XafDisplayName("INTANGIBLE ASSETS")]
        BIA = 11,
        [XafDisplayName("CURRENT ASSETS")]
        BCA = 12,
        [XafDisplayName("CURRENT LIABILITIES")]
        BCL = 13,
        [XafDisplayName("LONG TERM ASSETS")]
        BLA = 14,
        [XafDisplayName("EQUITY")]
        BEQ = 15,
        [XafDisplayName("LONG TERM LIABILITIES")]
        BLL = 16,
        [XafDisplayName("OTHER LIABILITIES")]
        BOL = 17,
        Asset = 18,
        Equity = 19,
        Expense = 20,
        FixedAssets = 21,
        Liability = 22,
        LongTermLiability = 23,
    }

    public enum BillingCycle
    {
        /// <summary>
        /// NA is captioned Default and takes 1, so no BillingCycle member is 0.
        /// </summary>
        [XafDisplayName("Default")] NA = 1,
        Monthly = 2,
        Weekly = 3,
        Yearly = 4
    }

    public enum ColumnFixedStyle
    {
        None = 0,
        Left = 1,
        Right = 2,
    }

    public enum  ControlType
    {
        TextEdit = 1,
        SpinEdit = 2,
        DateEdit = 3, 
        LookUpEdit = 4,
        ComboBoxEdit = 5,
        CheckEdit = 6,
        RadioGroup = 7,
        MemoEdit = 8,
        CalcEdit = 9,
        PictureEdit = 10
    }

    public enum CostingMethod
    {
        /// <summary>
        /// Captions spell out each costing method; LPP is 0 and so is the value of an unset field.
        /// </summary>
        [XafDisplayName("Last Purchase Price")] LPP = 0,
        [XafDisplayName("Weighted Average")] WA = 1,
        [XafDisplayName("Fixed Cost")] FC = 2,
        [XafDisplayName("First In First Out")] FIFO = 3,
    }

    /// <summary>
    /// Each string equals its constant's name.
    /// </summary>
    public static class CustomActionContainers
    {
        public const string ReportsNavigation = "ReportsNavigation";
        public const string Utilities = "Utilities";
        public const string Database = "Database";
        public const string Maintenance = "Maintenance";
        public const string Inquiry = "Inquiry";
    }

    public enum DIACategory
    {
        General = 1,
        Sales = 2,
        Purchases = 3,
        LandingCost = 4,
        VAT = 5,
        Accounts = 6,
        Others = 7,
    }
}
