/*
 * Gives a document's currency rate and its stock lines for a minimum-price check. Each line
 * carries a unit price, a minimum price and a UOM.
 */
using System.Collections.Generic;
using PelriNo.BO.Stock;

namespace PelriNo.Interfaces
{
    public interface IStockSalesMinPriceControl
    {
        decimal CurrencyRate { get; }
        IEnumerable<IStockSalesMinPriceControlItem> StockSalesMinPriceControlItems { get; }
    }

    public interface IStockSalesMinPriceControlItem
    {
        Stocks Stock { get; }
        decimal UnitPrice { get; }
        decimal MinPrice { get; }
        UOMs UOM { get;}
    }
}
