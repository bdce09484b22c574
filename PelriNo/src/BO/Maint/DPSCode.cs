/*
 * Codes 1 to 5 carry a GSTInput prefix and 6 to 10 GSTOutput, with the same five suffixes in the
 * same order.
 */
namespace PelriNo.BO.Maint
{
    public enum DPSCode
    {
        GSTInputGSTSettings = 1,
        GSTInputSupplier = 2,
        GSTInputStockItem = 3,
        GSTInputGLAccount = 4,
        GSTInputTaxCodeMaintenance = 5,
        GSTOutputGSTSettings = 6,
        GSTOutputCustomer = 7,
        GSTOutputStockItem = 8,
        GSTOutputGLAccount = 9,
        GSTOutputTaxCodeMaintenance = 10,
    }
}
