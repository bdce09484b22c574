/*
 * XAF domain component that links a stock item to an item code and a reference text, with a
 * settable id.
 */
using System;
using DevExpress.ExpressApp.DC;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    [DomainComponent]
    public interface IStockItemCode
    {
        Guid Id { get; set; }
        Stocks Stock { get; set; }
        string ItemCode { get; set; }
        string Reference { get; set; }
    }
}
