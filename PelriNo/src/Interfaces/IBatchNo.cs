/*
 * Links a document and stock line to an assignable batch number and a settable required flag.
 */
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IBatchNo
    {
        BO.IDocBase Doc { get; }
        Stocks Stock { get; }
        StockBatchNumbers StockBatchNumber { get; set; }
        bool IsBatchNoRequired { get; set; }
    }
}
