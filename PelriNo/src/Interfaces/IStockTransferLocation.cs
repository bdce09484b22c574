/*
 * Read-only source and destination stock locations of a stock transfer.
 */
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IStockTransferLocation
    {
        StockLocations FromStockLocation { get;}
        StockLocations ToStockLocation { get;}
    }
}
