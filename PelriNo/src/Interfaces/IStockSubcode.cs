/*
 * Links a stock item to a subcode, with a settable unit price.
 */
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IStockSubcode
    {
        StockSubcodes StockSubcode { get; set; }
        Stocks Stock { get; set; }
        decimal UnitPrice { get; set; }
    }
}
