/*
 * Contracts for transferring stock transaction items between documents. IInventoryTransfer runs a
 * transfer, a transfer from sales, or a data refresh. Source items expose a Transferred amount,
 * and the general source also gives location, batch, packing UOM and packing quantity. Target
 * items are XPO simple objects holding a settable IInventoryTransferLink. That link exposes an Id
 * and FromDocCode, returns the source detail and document as plain objects, and attaches one
 * through LinkSource.
 */
using PelriNo.BO;
using System;

namespace PelriNo.Interfaces
{
    public interface IInventoryTransfer
    {
        void DoTransfer();
        void RefreshData();
        void DoTransferFromSales();
    }

    public interface IInventoryTransferLink
    {
        Guid Id { get; }
        object GetSourceDetail();
        void LinkSource(object detail);
        object GetSourceDocument();
        string FromDocCode { get; }
    }

    public interface IInventorySOtoPOTransferFrom : IStockTransactionItem
    {
        decimal Transferred { get; }
    }

    public interface IInventorySOtoPOTransferTo : IStockTransactionItem, DevExpress.Xpo.IXPSimpleObject
    {
        IInventoryTransferLink TransferLink { get; set; }
    }

    public interface IInventoryTransferFrom : IStockTransactionItem
    {
        decimal Transferred { get; }
        PelriNo.BO.Stock.StockLocations StockLocation { get; }
        PelriNo.BO.BatchNumber.StockBatchNumbers StockBatchNumber { get; }
        PelriNo.BO.Stock.UOMs PackingUOM { get; }
        decimal PackingQty { get; }
    }

    public interface IInventoryTransferTo : IStockTransactionItem, DevExpress.Xpo.IXPSimpleObject
    {
        IInventoryTransferLink TransferLink { get; set; }
        PelriNo.BO.Stock.StockLocations StockLocation { get; set; }
        PelriNo.BO.BatchNumber.StockBatchNumbers StockBatchNumber { get; }
    }
}
