/*
 * Pairs a document id with its stock-out lines for negative-stock control. Each line gives the
 * stock, the location, the outgoing quantity and the UOM.
 */
using System;
using System.Collections.Generic;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface INegativeStockControl
    {
        Guid DocumentId { get; }
        IEnumerable<INegativeStockControlItem> StockControlItems { get; }
    }

    public interface INegativeStockControlItem
    {
        Stocks Stock { get; }
        StockLocations StockLocation { get; }
        decimal StockOutQty { get; }
        UOMs UOM { get; }
    }
}
