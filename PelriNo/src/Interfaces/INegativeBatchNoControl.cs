/*
 * Pairs a document id with its batch-numbered stock items; each item adds a quantity and UOM to
 * the batch fields it inherits from IBatchNo.
 */
using System;
using System.Collections.Generic;
using PelriNo.BO;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface INegativeBatchNoControl
    {
        Guid Id { get; }
        IEnumerable<INegativeBatchNoItem> StockBatchNoItems { get; }
    }

    public interface INegativeBatchNoItem : IBatchNo
    {
        decimal Qty { get; }
        UOMs UOM { get; }
    }
}
