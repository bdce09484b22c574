/*
 * Pairs a document id with its stock-out lines for reorder-level control. Each line gives stock,
 * location, outgoing quantity and UOM, the same shape as negative-stock control but a separate
 * type.
 */
using System;
using System.Collections.Generic;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IStockReorderLevelControl
    {
        Guid DocumentId { get; }
        IEnumerable<IStockReorderLevelControlItem> StockReorderControlItems { get; }
    }

    public interface IStockReorderLevelControlItem
    {
        Stocks Stock { get; }
        StockLocations StockLocation { get; }
        decimal StockOutQty { get; }
        UOMs UOM { get; }

    }
}
