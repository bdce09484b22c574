/*
 * Pairs each preset tax account role with a fixed integer and a label that XAF shows in place of
 * the member name. No member is 0, so a field of this type left at its default value matches none
 * of the roles.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GST
{
    /// <summary>
    /// Roles of the preset GST and SST accounts. Explicit values start at 1, so stored numbers must
    /// stay fixed; add new roles after 26.
    /// </summary>
    public enum GSTPresetAccountType
    {
        /// <summary>
        /// Labels need not echo member names: GSTClaimableWrittenOff is shown as "Bad Debt Written
        /// Off", so search the UI by label.
        /// </summary>
        [XafDisplayName("Bad Debt Written Off")]
        GSTClaimableWrittenOff = 1,

        [XafDisplayName("Bad Debt Recovered")]
        GSTClaimableRecovered = 2,

        [XafDisplayName("GST Bad Debt AR Liability")]
        GSTBadDebtAR = 3,

        [XafDisplayName("GST Bad Debt AP Claimable")]
        GSTBadDebtAP = 4,

        [XafDisplayName("GST Payable")]
        GSTPayable = 5,

        [XafDisplayName("GST Claimable")]
        GSTClaimable = 6,

        [XafDisplayName("GST Input Tax")]
        GSTInput = 7,

        [XafDisplayName("GST Output Tax")]
        GSTOutput = 8,

        [XafDisplayName("GST Expenses")]
        GSTExpenses = 9,

        [XafDisplayName("GST From Deposit")]
        GSTFromDeposit = 10,

        [XafDisplayName("Free Gift Cost")]
        FreeGiftCostGLAccount = 11,

        [XafDisplayName("GST Control Account")]
        GSTControlAccount = 12,

        [XafDisplayName("Partial Exemption GST Expenses")]
        PartialExemptionGSTExpenses = 13,

        [XafDisplayName("Residual Input Tax")]
        ResidualInputTax = 14,

        [XafDisplayName("GST From DO")]
        GSTFromDO = 15,

        [XafDisplayName("Output Tax Adjustment Expenses")]
        OutputTaxAdjExpense = 16,

        [XafDisplayName("Input Tax Adjustment Control Account")]
        InputTaxAdjControl = 17,

        [XafDisplayName("GST Realized Gain Account")]
        GSTRealizedGainAccount = 18,

        [XafDisplayName("Deferred OUTPUT VAT Account")]
        DeferredOutputVATAccount = 19,

        [XafDisplayName("Deferred INTPUT VAT Account")]
        DeferredInputVATAccount = 20,

        /// <summary>
        /// Values 21 to 26 are SST accounts, after the GST ones.
        /// </summary>
        [XafDisplayName("SST Payable")]
        SSTPayable = 21,

        [XafDisplayName("SST From Supplier Deposit")]
        SSTFromSupplierDeposit = 22,

        [XafDisplayName("SST Service Tax")]
        SSTServiceTax = 23,

        [XafDisplayName("SST Deferred Tax")]
        SSTDeferredTax = 24,

        /// <summary>
        /// SSTBadDebt is labelled "SST Outstanding Service Tax", while SSTBadDebtRecover at 26 is
        /// labelled "SST Bad Debt Recover".
        /// </summary>
        [XafDisplayName("SST Outstanding Service Tax")]
        SSTBadDebt = 25,

        /// <summary>
        /// The trailing comma after the last member means a new role at 27 can be appended as one
        /// added member.
        /// </summary>
        [XafDisplayName("SST Bad Debt Recover")]
        SSTBadDebtRecover = 26,
    }
}
