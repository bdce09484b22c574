/*
 * Setter-style contract that fills a stock balance entry from its master, location, stock,
 * quantity and UOM. It then exposes the stock, the UOM and the document id.
 */
using System;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IStockBalanceByLocation
    {
        void SetMaster(IMasterObject master);
        void SetLocation(StockLocations location);
        void SetStock(Stocks stock);
        void SetQuitity(decimal qty);
        void SetUOM(UOMs uom);
        Stocks Stock { get; }
        UOMs UOM { get; }
        Guid DocumentId { get; }
    }
}
