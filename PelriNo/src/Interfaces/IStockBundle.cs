/*
 * A stock line that may be a bundle or a sub-item of one, linked through the bundled transaction
 * id, with quantity, unit price and UOM.
 */
using System;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IStockBundle
    {
        Guid Id { get; }
        bool IsBundled { get; }
        bool IsSubItem { get; set; }
        Guid BundledTransactionId { get; set; }
        Stocks Stock { get; }
        decimal Qty { get; set; }
        decimal UnitPrice { get; set; }
        UOMs UOM { get; }
    }
}
