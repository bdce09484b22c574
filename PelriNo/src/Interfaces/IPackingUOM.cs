/*
 * Holds packing details for a stock item: a packing value, a packing UOM and a packing quantity,
 * plus a read-only text summary.
 */
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IPackingUOM
    {
        Stocks Stock { get; set; }
        decimal Packing { get; set; }
        UOMs PackingUOM { get; set; }
        decimal PackingQty { get; set; }
        string PackingUOMInfo { get; }
    }
}
