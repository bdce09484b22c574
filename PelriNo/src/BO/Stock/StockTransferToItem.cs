/*
 * Presents one StockTransferDetails line as the incoming side of a stock transfer. It mirrors
 * StockTransferFromItem member for member, except that it posts StockIn and takes location,
 * project and cost centre from the header's To fields. Reads and writes pass straight through to
 * the wrapped detail or its parent. Quantity, unit, price and batch edits made through this item
 * are therefore also seen by the From item over the same detail. GetStockPosting adds it ahead of
 * its From counterpart for each detail it posts.
 */
using DevExpress.Persistent.Validation;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.ValidationRules;
using System;

namespace PelriNo.BO.Stock
{
    internal class StockTransferToItem : IStockItemBase, IStockTransactionItem, IBatchNo, IDetailBase, IMultiLocation, IReferenceComplex, ISupportProject, ISupportCostCentre, ISupportAmount
    {
        internal StockTransferToItem(StockTransferDetails detail)
        {
            _detail = detail;
        }

        Stocks IStockTransactionItem.Stock
        {
            get { return _detail.Stock; }
        }

        decimal IStockTransactionItem.Qty
        {
            get { return _detail.Qty; }
            set { _detail.Qty = value; }
        }

        StockPostingType IStockTransactionItem.PostingType
        {
            // Always StockIn, the receiving half of a pair whose other half posts StockOut for the
            // same quantity.
            get { return StockPostingType.StockIn; }
        }

        UOMs IStockTransactionItem.UOM
        {
            get { return _detail.UOM; }
            set { _detail.UOM = value; }
        }

        decimal IStockTransactionItem.UnitPrice
        {
            get { return _detail.Price; }
            set { _detail.Price = value; }
        }

        Guid IBaseObject.Id
        {
            get { return _detail.Id; }
        }

        string IDetailBase.Description
        {
            get { return _detail.Description; }
        }

        string IDetailBase.ReferenceNo
        {
            get { return _detail.StockTransfer.ReferenceNo; }
        }

        StockLocations IMultiLocation.StockLocation
        {
            // Reads and writes the header's ToStockLocation, so a change through any one item
            // applies to the whole transfer.
            get { return _detail.StockTransfer.ToStockLocation; }
            set { _detail.StockTransfer.ToStockLocation = value; }
        }

        string IReferenceComplex.Ref1
        {
            get { return _detail.Reference1; }
        }

        string IReferenceComplex.Ref2
        {
            get { return _detail.Reference2; }
        }

        string IReferenceSimple.ReferenceNo
        {
            get { return _detail.StockTransfer.ReferenceNo; }
        }

        Project ISupportProject.Project
        {
            // ToProject and ToCostCentre tie the received stock to the destination side, separate
            // from the Project and CostCentre used by the From item.
            get { return _detail.StockTransfer.ToProject; }
        }

        CostCentre ISupportCostCentre.CostCentre
        {
            get { return _detail.StockTransfer.ToCostCentre; }
        }

        decimal ISupportAmount.Amount
        {
            get { return _detail.Amount; }
        }

        decimal ISupportAmount.AmountLocal
        {
            // Same value as Amount; no local-currency conversion is applied.
            get { return _detail.Amount; }
        }

        StockBatchNumbers IBatchNo.StockBatchNumber
        {
            get => _detail.StockBatchNumber;
            set => _detail.StockBatchNumber = value;
        }

        IDocBase IBatchNo.Doc => _detail.StockTransfer;

        Stocks IBatchNo.Stock => _detail.Stock;

        bool IBatchNo.IsBatchNoRequired
        {
            get => _detail.IsBatchNoRequired;
            set => _detail.IsBatchNoRequired = value;
        }

        private StockTransferDetails _detail;
    }
}
