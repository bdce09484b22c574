/*
 * Keeps one stored price per stock, unit of measure and price type, together with the code and
 * date of the document that last set it, and uses those records to price stock lines. UpdatePrice
 * writes a record from a stock-entry line and looks for an existing one before creating another.
 * The two GetStockCost overloads read the records back through the enabled priority rows, ranked
 * by Pos. When no record qualifies, they compute a price from the unit's purchase price, the
 * stock's last purchase price, a weighted-average or FIFO cost, or the base unit's price. Both
 * overloads run the same steps; one takes the document from the line and the other takes it as a
 * separate argument.
 */
using System;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.Sys;
using DevExpress.Data.Filtering;
using System.Linq;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.Stock;
using DevExpress.Persistent.Validation;
using PelriNo.Interfaces;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Attributes;
using PelriNo.Sys.Attributes;
using PelriNo.Helpers;
using DevExpress.ExpressApp.ConditionalAppearance;

namespace PelriNo.BO.Inventory
{
    /// <summary>
    /// Persistent XPO object; DeferredDeletion(false) makes a delete remove the row instead of
    /// marking it as deleted.
    /// </summary>
    [SysaVelModule(ModuleValue.SysaVelPlatform)]
    [NonAuditable]
    [ImageName("BO_PriceBook")]
    [DeferredDeletion(false)]
    [ModelDefault("IsCloneable", "True")]
    [SerializationStrategy(SerializeStrategy.ClientFull)]
    public class StockEntriesPriceHistory : BaseObject
    {
        #region Shared
        /// <summary>
        /// Stores the line's price as the current history record for its key. It dereferences
        /// historyItem.Doc, so the line must have a document. Nothing is committed here; the
        /// caller's unit of work saves the new or changed record.
        /// </summary>
        public static void UpdatePrice(Session session, IStockEntriesItem historyItem)
        {
            // Without both stock and unit there is no key to file the price under, so the call
            // does nothing.
            if (historyItem.Stock == null || historyItem.UOM == null)
                return;

            // The key has three parts; the same stock and unit keep separate records for each
            // price type.
            var historyCriteria = CriteriaOperator.And(
                                new BinaryOperator("Stock", historyItem.Stock),
                                new BinaryOperator("UOM", historyItem.UOM),
                                new BinaryOperator("PriceType", historyItem.PriceType));

            // InTransaction also searches objects created or changed in this session but not yet
            // saved, so two lines with the same key in one unit of work update one record instead
            // of creating two.
            var historyPrice = session.FindObject<StockEntriesPriceHistory>
                                                        (PersistentCriteriaEvaluationBehavior.InTransaction, historyCriteria);

            if (historyPrice == null)
            {
                // Discount is left unset here, so a record created by this method carries no
                // discount.
                historyPrice = new StockEntriesPriceHistory(session)
                {
                    Stock = historyItem.Stock,
                    UOM = historyItem.UOM,
                    DocCode = historyItem.Doc.DocCode,
                    DocDate = historyItem.Doc.DocDate,
                    PriceType = historyItem.PriceType,
                    Price = historyItem.Price,
                };
            }
            else
            {
                // A back-dated document cannot overwrite a price set by a later one. On an equal
                // date the call made last wins.
                if (historyItem.Doc.DocDate >= historyPrice.DocDate)
                {
                    historyPrice.DocCode = historyItem.Doc.DocCode;
                    historyPrice.DocDate = historyItem.Doc.DocDate;
                    historyPrice.Price = historyItem.Price;
                }
            }

        }

        /// <summary>
        /// Returns null when no history row qualifies and the line lacks a stock or unit. Otherwise
        /// it returns the newest qualifying history price or a computed fallback.
        /// </summary>
        public static ItemPrice GetStockCost(Session session, IStockEntriesItem item)
        {

            // This precision, a system setting that defaults to 2 decimals, is passed to every
            // rounding step below.
            var pricePrecision = SystemData.GetSystemData(session, "StockPricePrecision", 2);

            // Each of these four values is the lowest Pos among the enabled priority rows of that
            // type. FirstOrDefault on an int gives 0 when no such row exists, and the code reads 0
            // as "type not enabled".
            int fixedPricePriority = session.Query<StockEntriesPricePriority>().Where(o => o.Enabled && o.PriceType == StockEntriesPriceType.UOM).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();
            int lastPricePriority = session.Query<StockEntriesPricePriority>().Where(o => o.Enabled && o.PriceType == StockEntriesPriceType.LPP).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();
            int waPriority = session.Query<StockEntriesPricePriority>().Where(o => o.Enabled && o.PriceType == StockEntriesPriceType.WA).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();
            int fifoPriority = session.Query<StockEntriesPricePriority>().Where(o => o.Enabled && o.PriceType == StockEntriesPriceType.FIFO).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();

            // The join keeps only history rows whose price type has an enabled priority row ranked
            // ahead of every enabled UOM, LPP, WA and FIFO row. For example, with rows X at Pos 1,
            // LPP at 2 and WA at 3, only rows with Pos below 2 pass, so only X history counts.
            // Among the survivors the newest DocDate wins, and Pos breaks ties.
            var price = (from p in session.Query<StockEntriesPricePriority>()
                         join h in session.Query<StockEntriesPriceHistory>() on p.PriceType equals h.PriceType
                         where p.Enabled && h.Stock == item.Stock && h.UOM == item.UOM
                         && (fixedPricePriority == 0 || p.Pos < fixedPricePriority)
                         && (lastPricePriority == 0 || p.Pos < lastPricePriority)
                         && (waPriority == 0 || p.Pos < waPriority)
                         && (fifoPriority == 0 || p.Pos < fifoPriority)
                         orderby h.DocDate descending, p.Pos
                         select new ItemPrice(h.Price, h.Discount)).FirstOrDefault();

            // No usable history, so the price is computed from the stock and its unit.
            if (price == null || !price.HasValue)
            {
                if (item.Stock != null && item.UOM != null)
                {
                    // The unit's own purchase price and discount are the starting point. They
                    // stand when no branch below applies, for example when UOM is ranked first or
                    // none of the other three types is enabled.
                    price = new ItemPrice() { Price = item.UOM.PurchasePrice, Discount = item.UOM.PurchaseDiscount };

                    // A branch runs only if its type is enabled and ranked strictly ahead of every
                    // other enabled type among the four; if two types share a Pos, neither of them
                    // runs. Prices are kept per base unit and scaled by UOM.Rate, so a last
                    // purchase price of 4.00 with Rate 12 gives 48.00.
                    if (lastPricePriority > 0 && (fixedPricePriority == 0 || lastPricePriority < fixedPricePriority)
                        && (waPriority == 0 || lastPricePriority < waPriority)
                        && (fifoPriority == 0 || lastPricePriority < fifoPriority))
                    {
                        //Last Purchase Price
                        price.Price = AdjustmentHelper.RoundUp(
                            item.Stock.LastPurchasePrice * item.UOM.Rate, pricePrecision, MidpointRounding.AwayFromZero);
                    }
                    else if (waPriority > 0 && (fixedPricePriority == 0 || waPriority < fixedPricePriority)
                        && (lastPricePriority == 0 || waPriority < lastPricePriority)
                        && (fifoPriority == 0 || waPriority < fifoPriority)
                        )
                    {
                        //Weighted Average: Item Cost
                        if (item.Doc != null && item.Doc.DocDate != DateTime.MinValue)
                        {
                            // The weighted average needs a document with a real date. A zero
                            // result leaves the unit purchase price in place.
                            StockPriceHelper.GetWAPrice(session, item.Doc, item.Stock,
                            out decimal price_);

                            if (price_ != decimal.Zero)
                                price.Price = AdjustmentHelper.RoundUp(price_ * item.UOM.Rate,
                                pricePrecision, MidpointRounding.AwayFromZero);
                        }
                    }
                    else if (fifoPriority > 0 && (fixedPricePriority == 0 || fifoPriority < fixedPricePriority)
                        && (lastPricePriority == 0 || fifoPriority < lastPricePriority)
                        && (waPriority == 0 || fifoPriority < waPriority)
                        )
                    {
                        //FIFO: Item Cost
                        if (item.Doc != null && item.Doc.DocDate != DateTime.MinValue && item.UOM != null)
                        {
                            // The quantity is converted to base units for the FIFO lookup: 3 units
                            // of Rate 12 ask for 36. The returned per-base-unit cost is then
                            // scaled back by Rate.
                            StockPriceHelper.GetFIFOPrice(session, item.Doc, item.Stock,
                                item.Qty * item.UOM.Rate, out decimal price_);

                            if (price_ != decimal.Zero)
                            {
                                price_ = AdjustmentHelper.RoundUp(price_ * item.UOM.Rate,
                                pricePrecision, MidpointRounding.AwayFromZero);

                                price.Price = price_;
                            }
                        }
                    }

                    // The last fallback uses the base unit's purchase price scaled to this unit
                    // and the stock-level discount; it requires Stock.BaseUOM to be set.
                    if (!price.HasValue)
                    {
                        price = new ItemPrice()
                        {
                            Price = AdjustmentHelper.RoundUp(
                                                item.Stock.BaseUOM.PurchasePrice * item.UOM.Rate, 
                                                pricePrecision, MidpointRounding.AwayFromZero),
                            Discount = item.Stock.PurchaseDiscount
                        };
                    }

                    // Only computed prices reach this conversion; a price taken from history is
                    // returned as stored.
                    if (item.Doc is IMultiCurrency && price != null)
                    {
                        // The price is divided by the document's rate, so 100 at rate 4 becomes
                        // 25. A zero or negative rate is treated as 1 to avoid dividing by zero.
                        var currencyRate = (item.Doc as IMultiCurrency).CurrencyRate;
                        price.Price = AdjustmentHelper.RoundUp(
                            price.Price / (currencyRate > decimal.Zero ? currencyRate : 1),
                            pricePrecision, MidpointRounding.AwayFromZero);
                    }
                }
            }

            // The result may be null, so callers must check it.
            return price;
        }

        /// <summary>
        /// Same steps as the overload above, but the document comes from the doc argument. Changes
        /// to the pricing rules need to be made in both overloads to keep them in step.
        /// </summary>
        public static ItemPrice GetStockCost(Session session, IStockTransactionItem item, IStockDocBase doc)
        {
            var pricePrecision = SystemData.GetSystemData(session, "StockPricePrecision", 2);

            int fixedPricePriority = session.Query<StockEntriesPricePriority>().Where(o => o.Enabled && o.PriceType == StockEntriesPriceType.UOM).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();
            int lastPricePriority = session.Query<StockEntriesPricePriority>().Where(o => o.Enabled && o.PriceType == StockEntriesPriceType.LPP).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();
            int waPriority = session.Query<StockEntriesPricePriority>().Where(o => o.Enabled && o.PriceType == StockEntriesPriceType.WA).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();
            int fifoPriority = session.Query<StockEntriesPricePriority>().Where(o => o.Enabled && o.PriceType == StockEntriesPriceType.FIFO).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();

            // Same history query as the other overload: only rows ranked ahead of every enabled
            // computed type count, newest DocDate first.
            var price = (from p in session.Query<StockEntriesPricePriority>()
                         join h in session.Query<StockEntriesPriceHistory>() on p.PriceType equals h.PriceType
                         where p.Enabled && h.Stock == item.Stock && h.UOM == item.UOM
                         && (fixedPricePriority == 0 || p.Pos < fixedPricePriority)
                         && (lastPricePriority == 0 || p.Pos < lastPricePriority)
                         && (waPriority == 0 || p.Pos < waPriority)
                         && (fifoPriority == 0 || p.Pos < fifoPriority)
                         orderby h.DocDate descending, p.Pos
                         select new ItemPrice(h.Price, h.Discount)).FirstOrDefault();

            if (price == null || !price.HasValue)
            {
                if (item.Stock != null && item.UOM != null)
                {
                    price = new ItemPrice() { Price = item.UOM.PurchasePrice, Discount = item.UOM.PurchaseDiscount };

                    if (lastPricePriority > 0 && (fixedPricePriority == 0 || lastPricePriority < fixedPricePriority)
                        && (waPriority == 0 || lastPricePriority < waPriority)
                        && (fifoPriority == 0 || lastPricePriority < fifoPriority))
                    {
                        //Last Purchase Price
                        price.Price = AdjustmentHelper.RoundUp(
                            item.Stock.LastPurchasePrice * item.UOM.Rate, pricePrecision, MidpointRounding.AwayFromZero);
                    }
                    else if (waPriority > 0 && (fixedPricePriority == 0 || waPriority < fixedPricePriority)
                        && (lastPricePriority == 0 || waPriority < lastPricePriority)
                        && (fifoPriority == 0 || waPriority < fifoPriority)
                        )
                    {
                        //Weighted Average: Item Cost
                        if (doc != null && doc.DocDate != DateTime.MinValue)
                        {
                            // A null or undated doc skips the weighted average and keeps the unit
                            // purchase price.
                            StockPriceHelper.GetWAPrice(session, doc, item.Stock,
                            out decimal price_);

                            if (price_ != decimal.Zero)
                                price.Price = AdjustmentHelper.RoundUp(price_ * item.UOM.Rate,
                                pricePrecision, MidpointRounding.AwayFromZero);
                        }
                    }
                    else if (fifoPriority > 0 && (fixedPricePriority == 0 || fifoPriority < fixedPricePriority)
                        && (lastPricePriority == 0 || fifoPriority < lastPricePriority)
                        && (waPriority == 0 || fifoPriority < waPriority)
                        )
                    {
                        //FIFO: Item Cost
                        if (doc != null && doc.DocDate != DateTime.MinValue && item.UOM != null)
                        {
                            // The base-unit quantity for FIFO is Qty times UOM.Rate, as in the
                            // other overload.
                            StockPriceHelper.GetFIFOPrice(session, doc, item.Stock,
                                item.Qty * item.UOM.Rate, out decimal price_);

                            if (price_ != decimal.Zero)
                            {
                                price_ = AdjustmentHelper.RoundUp(price_ * item.UOM.Rate,
                                pricePrecision, MidpointRounding.AwayFromZero);

                                price.Price = price_;
                            }
                        }
                    }

                    if (!price.HasValue)
                    {
                        price = new ItemPrice()
                        {
                            Price = AdjustmentHelper.RoundUp(
                                                item.Stock.BaseUOM.PurchasePrice * item.UOM.Rate, 
                                                pricePrecision, MidpointRounding.AwayFromZero),
                            Discount = item.Stock.PurchaseDiscount
                        };
                    }

                    // A doc that does not implement IMultiCurrency leaves the price in the base
                    // unit's currency.
                    if (doc is IMultiCurrency && price != null)
                    {
                        var currencyRate = (doc as IMultiCurrency).CurrencyRate;
                        price.Price = AdjustmentHelper.RoundUp(
                            price.Price / (currencyRate > decimal.Zero ? currencyRate : 1),
                            pricePrecision, MidpointRounding.AwayFromZero);
                    }
                }
            }

            return price;
        }

        #endregion Shared

        /// <summary>
        /// Standard XPO constructor; every record is bound to the session that creates it.
        /// </summary>
        public StockEntriesPriceHistory(Session session) : base(session) { }


        /// <summary>
        /// Part of the lookup key used by UpdatePrice and by the GetStockCost queries.
        /// </summary>
        [Association("StockEntriesPriceHistoryReferencesStocks")]
        [RuleRequiredField]
        public Stocks Stock
        {
            get => GetPropertyValue<Stocks>(nameof(Stock));
            set => SetPropertyValue(nameof(Stock), value);
        }

        /// <summary>
        /// DataSourceProperty limits the choice of unit in the editor to the units of the selected
        /// stock.
        /// </summary>
        [Association("StockEntriesPriceHistoryReferencesUOMs")]
        [RuleRequiredField]
        [DataSourceProperty("Stock.UOMsCollection")]
        public UOMs UOM
        {
            get => GetPropertyValue<UOMs>(nameof(UOM));
            set => SetPropertyValue(nameof(UOM), value);
        }

        /// <summary>
        /// Joined to the priority rows' PriceType to decide which stored prices GetStockCost may
        /// return.
        /// </summary>
        [RuleRequiredField]
        public StockEntriesPriceType PriceType
        {
            get => GetPropertyValue<StockEntriesPriceType>(nameof(PriceType));
            set => SetPropertyValue(nameof(PriceType), value);
        }

        /// <summary>
        /// Code of the document whose line last set this price; it is informational and plays no
        /// part in any lookup.
        /// </summary>
        public string DocCode
        {
            get => GetPropertyValue<string>(nameof(DocCode));
            set => SetPropertyValue(nameof(DocCode), value);
        }

        /// <summary>
        /// Stored as a date column, so the time of day is not kept. The "same or later" check in
        /// UpdatePrice therefore compares calendar days.
        /// </summary>
        [DbType("Date"), RuleRequiredField]
        public DateTime DocDate
        {
            get => GetPropertyValue<DateTime>(nameof(DocDate));
            set => SetPropertyValue(nameof(DocDate), value);
        }

        /// <summary>
        /// Price for one unit of the record's UOM, not per base unit; GetStockCost returns it as
        /// stored.
        /// </summary>
        [SecretCode]
        [RuleRequiredField]
        [EditorAlias("PricePropertyEditor")]
        public decimal Price
        {
            get => GetPropertyValue<decimal>(nameof(Price));
            set => SetPropertyValue(nameof(Price), value);
        }

        /// <summary>
        /// Kept as text and returned with the price by GetStockCost; UpdatePrice never sets it.
        /// </summary>
        public string Discount
        {
            get => GetPropertyValue<string>("Discount");
            set => SetPropertyValue(nameof(Discount), value);
        }
    }


}
