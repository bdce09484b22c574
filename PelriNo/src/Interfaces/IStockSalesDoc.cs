/*
 * A sales document that exposes its stock sales detail items as a collection.
 */
using System.Collections.Generic;
using PelriNo.BO;

namespace PelriNo.Interfaces
{
    public interface IStockSalesDoc
    {
        ICollection<IStockSalesItem> StockSalesDetailItems { get; }
    }
}
