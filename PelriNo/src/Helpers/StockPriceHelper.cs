/*
 * Looks up prices for stock items, either from price-history objects chosen by the kind of
 * transaction line or from SQL scalar functions run through the XPO session.
 * InitializeStockPricesStorage loads a static list of StockPriceStorageItem entries, and
 * DisposeStockPricesStorage clears it. While that list holds entries, the two last-price lookups
 * for Stocks read from it before, or instead of, querying the database. The list is static, so
 * every caller in the process shares it until it is cleared. The SQL lookups other than
 * GetFIFOPrice report 0 when the stock is null or the query returns no row or a null value.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.BO;
using PelriNo.BO.Inventory;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Cached last prices for one stock, matched by StockId; XPO does not store this class.
    /// </summary>
    [NonPersistent]
    public class StockPriceStorageItem
    {
        public System.Guid StockId { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal SellingPrice { get; set; }
    }

    public static class StockPriceHelper
    {
        /// <summary>
        /// A null or empty list means no cache, and the lookups then go to the database.
        /// </summary>
        static List<StockPriceStorageItem> _StockLastPricesStorage;

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes to that list are
        /// seen by the lookups.
        /// </summary>
        public static void InitializeStockPricesStorage(List<StockPriceStorageItem> prices)
        {
            _StockLastPricesStorage = prices;
        }

        public static void DisposeStockPricesStorage()
        {
            _StockLastPricesStorage = null;
        }

        /// <summary>
        /// Returns null when the line has no UOM. Otherwise the first matching interface decides
        /// the price source: sales lines are checked before purchase lines and stock entry lines,
        /// so a line implementing more than one of them is priced as a sales line.
        /// </summary>
        public static ItemPrice GetStockPrice(Session session, IStockTransactionItem stockDetailItem)
        {
            IDocBase doc = null;
            ItemPrice item_price = null;
            if(stockDetailItem.UOM != null)
            {
                if (stockDetailItem is IStockSalesItem)
                {
                    IStockSalesItem item = stockDetailItem as IStockSalesItem;
                    item_price = StockSalesPriceHistory.GetSellingPrice(session, item);
                    doc = item.Doc;
                }
                else if (stockDetailItem is IStockPurchaseItem)
                {
                    IStockPurchaseItem item = stockDetailItem as IStockPurchaseItem;
                    item_price = StockPurchasePriceHistory.GetPurchaseCost(session, item);
                    doc = item.Doc;
                }
                else if (stockDetailItem is IStockEntriesItem)
                {
                    IStockEntriesItem item = stockDetailItem as IStockEntriesItem;
                    item_price = StockEntriesPriceHistory.GetStockCost(session, item);
                    doc = item.Doc;
                }
                else
                {
                    // Fallback for other line kinds. When the stock has no last purchase price,
                    // the UOM's own purchase price and discount are used. Otherwise the last
                    // purchase price is multiplied by the UOM rate, for example 2.50 with a rate
                    // of 12 gives 30, and the stock's purchase discount is used.
                    item_price = new ItemPrice()
                    {
                        Price = stockDetailItem.Stock.LastPurchasePrice == 0 ? stockDetailItem.UOM.PurchasePrice : stockDetailItem.Stock.LastPurchasePrice * stockDetailItem.UOM.Rate,
                        Discount = stockDetailItem.Stock.LastPurchasePrice == 0 ? stockDetailItem.UOM.PurchaseDiscount : stockDetailItem.Stock.PurchaseDiscount,
                    };
                }
            }
            // Only the three history-based branches set doc, so a fallback price never receives a
            // currency rate.
            if(doc is IMultiCurrency && item_price != null)
            {
                item_price.CurrencyRate = (doc as IMultiCurrency).CurrencyRate;
            }
            return item_price;
        }

        public static void GetLastSellingPrice(Session session, Stocks stockItem, out decimal unitPrice)
        {
            unitPrice = 0;
            if (stockItem != null)
            {
                // A loaded cache decides the result on its own here: a stock missing from it
                // yields 0 and no database query is made.
                if (_StockLastPricesStorage != null && _StockLastPricesStorage.Any())
                {
                    StockPriceStorageItem storageItem = _StockLastPricesStorage.Find(o => o.StockId == stockItem.Id);
                    if (storageItem != null)
                        unitPrice = storageItem.SellingPrice;
                }
                else
                {
                    unitPrice = 0;
                    string stockid = stockItem.Id.ToString();
                    string sql = "Select dbo.FN_GetLastSellingPriceOnly(@StockId, null, 0)";
                    // The stock Id is sent in its string form, and a null value from the function
                    // leaves the price at 0.
                    SelectedData data = session.ExecuteQuery(sql, new string[] { "@StockId" }, new object[] { stockid });
                    if (data.ResultSet[0].Rows.Count() > 0)
                    {
                        if (data.ResultSet[0].Rows[0].Values[0] != null)
                            unitPrice = (decimal)data.ResultSet[0].Rows[0].Values[0];
                    }
                }
            }
        }

        public static void GetLastPurchasePrice(Session session, Stocks stockItem, out decimal unitPrice)
        {
            unitPrice = 0;
            if (stockItem != null)
            {
                // Unlike the selling-price lookup, a cache miss here falls through to the database
                // query below.
                if(_StockLastPricesStorage != null && _StockLastPricesStorage.Any())
                {
                    StockPriceStorageItem storageItem = _StockLastPricesStorage.Find(o => o.StockId == stockItem.Id);
                    if (storageItem != null)
                    {
                        unitPrice = storageItem.PurchasePrice;
                        return;
                    }
                }
               
                string stockid = stockItem.Id.ToString();
                string sql = "Select dbo.FN_GetLastPurchasePriceOnly(@StockId, null, 0)";
                SelectedData data = session.ExecuteQuery(sql, new string[] { "@StockId" }, new object[] { stockid });
                if (data.ResultSet[0].Rows.Count() > 0)
                {
                    if (data.ResultSet[0].Rows[0].Values[0] != null)
                        unitPrice = (decimal)data.ResultSet[0].Rows[0].Values[0];
                }
            }
        }

        /// <summary>
        /// Never consults the cache and always queries the function that includes landing cost.
        /// </summary>
        public static void GetLastPurchasePriceWithLandingCost(Session session, Stocks stockItem, out decimal unitPrice)
        {
            unitPrice = 0;
            if (stockItem != null)
            {
                unitPrice = 0;
                string stockid = stockItem.Id.ToString();
                string sql = "Select dbo.FN_GetLastPurchasePriceWithLandingCost(@StockId, null, 0)";
                SelectedData data = session.ExecuteQuery(sql, new string[] { "@StockId" }, new object[] { stockid });
                if (data.ResultSet[0].Rows.Count() > 0)
                {
                    if (data.ResultSet[0].Rows[0].Values[0] != null)
                        unitPrice = (decimal)data.ResultSet[0].Rows[0].Values[0];
                }
            }
        }

        /// <summary>
        /// The subcode overloads pass the Guid itself rather than its string and never use the
        /// cache, which is keyed only by stock Id.
        /// </summary>
        public static void GetLastSellingPrice(Session session, StockSubcodes stockItem, out decimal unitPrice)
        {
            unitPrice = 0;
            if (stockItem != null)
            {
				unitPrice = 0;
				string sql = "Select dbo.FN_GetSubcodeLastSellingPriceOnly(@StockId, null, 0)";
				SelectedData data = session.ExecuteQuery(sql, new string[] { "@StockId" }, new object[] { stockItem.Id });
				if (data.ResultSet[0].Rows.Count() > 0)
				{
					if (data.ResultSet[0].Rows[0].Values[0] != null)
						unitPrice = (decimal)data.ResultSet[0].Rows[0].Values[0];
				}
            }
        }

        public static void GetLastPurchasePriceWithLandingCost(Session session, StockSubcodes stockItem, out decimal unitPrice)
        {
            unitPrice = 0;
            if (stockItem != null)
            {
                unitPrice = 0;
				string sql = "Select dbo.FN_GetSubcodeLastPurchasePriceWithLandingCost(@StockId, null, 0)";
				SelectedData data = session.ExecuteQuery(sql, new string[] { "@StockId" }, new object[] { stockItem.Id });
				if (data.ResultSet[0].Rows.Count() > 0)
				{
					if (data.ResultSet[0].Rows[0].Values[0] != null)
						unitPrice = (decimal)data.ResultSet[0].Rows[0].Values[0];
				}
            }
        }

        public static void GetLastPurchasePrice(Session session, StockSubcodes stockItem, out decimal unitPrice)
        {
            unitPrice = 0;
            if (stockItem != null)
            {
                unitPrice = 0;
				string sql = "Select dbo.FN_GetSubcodeLastPurchasePriceOnly(@StockId, null, 0)";
				SelectedData data = session.ExecuteQuery(sql, new string[] { "@StockId" }, new object[] { stockItem.Id });
				if (data.ResultSet[0].Rows.Count() > 0)
				{
					if (data.ResultSet[0].Rows[0].Values[0] != null)
						unitPrice = (decimal)data.ResultSet[0].Rows[0].Values[0];
				}
            }
        }

        /// <summary>
        /// doc must not be null, because its DocDate sets the lookup date. The date is sent as a
        /// yyyy-MM-dd string, so the time of day plays no part, and 'WA' is passed as the method
        /// argument.
        /// </summary>
        public static void GetWAPrice(Session session, IDocBase doc, Stocks stockItem, out decimal unitPrice)
        {
            unitPrice = 0;
            if (stockItem != null)
            {
                unitPrice = 0;
                string stockid = stockItem.Id.ToString();
                string ondate = doc.DocDate.ToString("yyyy-MM-dd");
                string sql = "Select dbo.FN_GetUnitCostByMethodByStockId(@StockId, null, @OnDate, 'WA', 0, 0, 0)";
                SelectedData data = session.ExecuteQuery(sql, new string[] { "@StockId", "@OnDate" }, new object[] { stockid, ondate });
                if (data.ResultSet[0].Rows.Count() > 0)
                {
                    if (data.ResultSet[0].Rows[0].Values[0] != null)
                        unitPrice = (decimal)data.ResultSet[0].Rows[0].Values[0];
                }
            }
        }

        public static void GetFIFOPrice(Session session, IDocBase doc, Stocks stockItem,decimal qty, out decimal unitPrice)
        {
            unitPrice = 0;
            if (stockItem != null)
            {
                unitPrice = (decimal)session.ExecuteScalar("Select dbo.[FN_GetFIFOStockPrice](@p0, @p1, @p2)", stockItem.Id, doc.DocDate, qty);
            }
        }
    }
}
