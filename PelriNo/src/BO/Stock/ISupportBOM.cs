/*
 * Exposes a read-only Stocks item and a settable StockBOM.
 */
namespace PelriNo.BO.Stock
{
    public interface ISupportBOM
    {
        Stocks Stock { get; }
        StockBOM BOM { get; set; }
    }
}
