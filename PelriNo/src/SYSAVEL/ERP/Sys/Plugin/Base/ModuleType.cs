/*
 * Lists the licence editions and scopes a module check can be made for.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Base
{
    /// <summary>
    /// Licence edition or scope a module check is made for.
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// The numbers run from 0 to 31 in the alphabetical order of the names. A new member
        /// inserted in alphabetical place would shift the numbers of every later member.
        /// </summary>
        Account = 0,
        AllVersion = 1,
        AutoMarginBilling = 2,
        Billing = 3,
        Core = 4,
        Customise = 5,
        Dev = 6,
        Enabled = 7,
        Enterprise = 8,
        EntModule = 9,
        ERP = 10,
        Financials = 11,
        Full = 12,
        License = 13,
        LicenseManager = 14,
        Main = 15,
        ModuleEnabled = 16,
        ModuleValue2 = 17,
        PelriNo_UserDefaultValue = 18,
        PL = 19,
        Process = 20,
        Professional = 21,
        QnApp = 22,
        RuntimeControl = 23,
        SST = 24,
        Standard = 25,
        Stock = 26,
        Sys = 27,
        System = 28,
        TransactionModule = 29,
        U2 = 30,
        Version1 = 31
    }
}
