using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GST
{
    /// <summary>
    /// India tax descriptions. LC is local and IS interstate; SR, LR and HR mark standard, lowest
    /// and highest rates, TX purchase tax.
    /// </summary>
    public enum TaxDescriptionIN
    {
        /// <summary>
        /// NA is value 0, the default.
        /// </summary>
        [XafDisplayName("N/A")]
        NA,

        // grouping SR - standard rated
        // LC - Local
        [XafDisplayName("Standard Rated of Local Sales 12%")]
        LC_SR_12,

        [XafDisplayName("Standard Rated of Interstate Sales 12%")]
        IS_SR_12,

        [XafDisplayName("Standard Rated of Local Sales 18%")]
        LC_SR_18,

        [XafDisplayName("Standard Rated of Interstate Sales 18%")]
        IS_SR_18,
        [XafDisplayName("Lowest Rate of Local Sales 5%")]
        LC_LR_5,

        /// <summary>
        /// Named IS_SR_5 though its caption reads lowest rate.
        /// </summary>
        [XafDisplayName("Lowest Rate of Interstate Sales 5%")]
        IS_SR_5,

        [XafDisplayName("Highest Rate of Local Sales 28%")]
        LC_HR_28,

        [XafDisplayName("Highest Rate of Interstate Sales 28%")]
        IS_HR_28,


        //Purchase TAX
        [XafDisplayName("Standard Rated of Local Purchases 12%")]
        LC_TX_12,

        /// <summary>
        /// Caption says Sales though this is a purchase code.
        /// </summary>
        [XafDisplayName("Standard Rated of Interstate Sales 12%")]
        IS_TX_12,

        [XafDisplayName("Standard Rated of Local Purchase 18%")]
        LC_TX_18,

        [XafDisplayName("Standard Rated of Interstate Purchase 18%")]
        IS_TX_18,

        [XafDisplayName("Lowest Rate of Local Purchase 5%")]
        LC_TX_5,

        [XafDisplayName("Lowest Rate of Interstate Purchase 5%")]
        IS_TX_5,

        [XafDisplayName("Highest Rate of Local Purchases 28%")]
        LC_TX_28,

        [XafDisplayName("Highest Rate of Interstate Purchase 28%")]
        IS_TX_28,

        /// <summary>
        /// The same stored value as NA: tax posting splits only a code with an India description
        /// into IGST/SGST/CGST, so a code without one posts its tax to its own account.
        /// </summary>
        Other = NA,
    }
}
