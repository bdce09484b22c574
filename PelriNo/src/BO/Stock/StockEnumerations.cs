/*
 * Three two-member enums with explicit 0 and 1: commission date basis, commission period unit,
 * stock kind.
 */
namespace PelriNo.BO.Stock
{
    public enum CommissionByDate
    {
        ByInvoiceDate = 0,
        ByDueDate = 1,
    }

    public enum CommissionType
    {
        PaymentInDays = 0,
        PaymentInMonths = 1,
    }

    public enum StockType
    {
        Stock = 0,
        Service = 1,
    }
}
