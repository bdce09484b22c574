/*
 * Identifies configuration errors, mostly a missing posting account, with each message held as the
 * member's XafDisplayName caption. Values are implicit, from 0 for ForexGainLossAccountNotFound
 * through 8 for SSTBadDebtPostingAccountNotDefined, so inserting a member renumbers those after
 * it.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.Exceptions
{
    public enum ExceptionId
    {
        #region Finance Settings
        [XafDisplayName("Foreign exchange gain/loss account was not defined")]
        ForexGainLossAccountNotFound,

        [XafDisplayName("Default bank charges account was not defined")]
        DefaultBankChargesAccountNotFound,

        [XafDisplayName("Default interface account was not defined")]
        DefaultInterfaceAccountNotFound,

        #endregion
        [XafDisplayName("Posting account of GST from DO is not defined.")]
        GSTSettingGSTFromDONotDefined,

        /// <summary>
        /// The caption holds a {0} placeholder, so it must go through composite formatting with one
        /// argument; shown as is, the text keeps the literal braces.
        /// </summary>
        [XafDisplayName("Posting Account of TaxCode {0} is not defined.")]
        TaxCodePostingAccountNotDefined,

        [XafDisplayName("Posting Account for Deferred VAT is not defined.")]
        DeferredVATPostingAccountNotDefined,

        [XafDisplayName("Posting Account for Accrued Payable is not defined.")]
        AccruedPaymentPostingAccountNotDefined,

        [XafDisplayName("Posting Account for Accrued Purchase is not defined.")]
        AccruedPurchasePostingAccountNotDefined,
        
        [XafDisplayName("Posting Account for SST Bad Debts is not defined.")]
        SSTBadDebtPostingAccountNotDefined,
    }
}
