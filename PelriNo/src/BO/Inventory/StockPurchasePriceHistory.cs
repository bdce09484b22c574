/*
 * Keeps one persistent price record per stock, UOM, supplier and price type, holding the price and
 * discount of the latest purchase document for that combination. UpdatePrice inserts or overwrites
 * the record when a purchase line is processed, but only if the line's document is not older.
 * UpdateDeletedPrice removes the record tied to a deleted document and rebuilds it from the newest
 * remaining purchase line that GetLastPurchaseItem finds. GetPurchaseCost reads these records
 * through the enabled priority settings, falls back to UOM and stock prices, and returns an
 * ItemPrice. The methods create, change and delete objects in the caller's Session and never call
 * Save or CommitChanges themselves.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.Maint;
using PelriNo.BO.Purchase;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using System;
using System.Linq;

namespace PelriNo.BO.Inventory
{
    [SysaVelModule(ModuleValue.ST)]
    [NonAuditable]
    [ImageName("BO_PriceBook")]
    [DeferredDeletion(false)]
    [DevExpress.ExpressApp.Model.ModelDefault("IsCloneable", "True")]
    [SerializationStrategy(SerializeStrategy.BinarySerialize)]
    public class StockPurchasePriceHistory : BaseObject
    {
        private StockPurchasePriceType _PriceType;
        private decimal _Price;
        private Stocks _Stock;
        private UOMs _UOM;
        private DateTime _DocDate;
        private string _DocCode;
        private Creditors _Creditor;
        private string _Discount;

        /// <summary>
        /// Upserts the history record that matches the line's stock, UOM, supplier and price type,
        /// so at most one record per combination is created here.
        /// </summary>
        public static void UpdatePrice(Session session, IStockPurchaseItem historyItem)
        {
            // Lines without a supplier, stock or UOM are skipped silently. PriceType is an enum,
            // so it is never null and needs no check.
            if (historyItem.Creditor != null && historyItem.Stock != null && historyItem.UOM != null)
            {
                CriteriaOperator filter = CriteriaOperator.And(new BinaryOperator("Stock", historyItem.Stock),
                    new BinaryOperator("UOM", historyItem.UOM),
                    new BinaryOperator("Creditor", historyItem.Creditor),
                    new BinaryOperator("PriceType", historyItem.PriceType));
                // InTransaction makes the search include objects created or changed earlier in
                // this session but not yet saved. Without it, two lines with the same key in one
                // document would each create a record.
                StockPurchasePriceHistory priceHistory = session.FindObject<StockPurchasePriceHistory>(PersistentCriteriaEvaluationBehavior.InTransaction, filter);
                if (priceHistory == null)
                {
                    priceHistory = new StockPurchasePriceHistory(session)
                    {
                        Stock = historyItem.Stock,
                        Creditor = historyItem.Creditor,
                        UOM = historyItem.UOM,
                        DocCode = historyItem.Doc.DocCode,
                        DocDate = historyItem.Doc.DocDate,
                        PriceType = historyItem.PriceType,
                        Price = historyItem.Price,
                        Discount = historyItem.Discount
                    };
                }
                else
                {
                    // Older documents never overwrite newer prices. For example, a record from a
                    // document dated day 10 is left alone by a line dated day 5. A line dated day
                    // 10 replaces it, so among equal dates the line processed last wins.
                    if (historyItem.Doc.DocDate >= priceHistory.DocDate)
                    {
                        priceHistory.DocCode = historyItem.Doc.DocCode;
                        priceHistory.DocDate = historyItem.Doc.DocDate;
                        priceHistory.Price = historyItem.Price;
                        priceHistory.Discount = historyItem.Discount;
                    }
                }
            }
        }

        /// <summary>
        /// Repairs the history when a purchase line's document is removed. It deletes the record
        /// only if that record still points at this document, then recreates it from the previous
        /// qualifying purchase line.
        /// </summary>
        public static void UpdateDeletedPrice(Session session, IStockPurchaseItem historyItem)
        {
            if (historyItem.Creditor != null && historyItem.Stock != null && historyItem.UOM != null)
            {
                // Only the five document-based price types can be traced back to purchase detail
                // lines. Any other type is ignored.
                if (new StockPurchasePriceType[] { StockPurchasePriceType.INV, StockPurchasePriceType.CP, StockPurchasePriceType.GRN, StockPurchasePriceType.PO, StockPurchasePriceType.PR}.Contains(historyItem.PriceType))
                {
                    // Matching on DocCode as well means nothing happens if the record already
                    // points at another document.
                    CriteriaOperator filter = CriteriaOperator.And(new BinaryOperator("Stock", historyItem.Stock),
                        new BinaryOperator("UOM", historyItem.UOM),
                        new BinaryOperator("Creditor", historyItem.Creditor),
                        new BinaryOperator("PriceType", historyItem.PriceType),
                        new BinaryOperator("DocCode", historyItem.Doc.DocCode));
                    StockPurchasePriceHistory priceHistory = session.FindObject<StockPurchasePriceHistory>(filter);
                    if (priceHistory != null)
                    {
                        priceHistory.Delete();
                        string previousDocCode = string.Empty;
                        // The objects already marked for deletion in this session are copied into
                        // a list. A pending purchase document of the matching kind supplies the
                        // cut-off code.
                        var toDelete = session.GetObjectsToDelete();
                        var deleteObjects = new System.Collections.ArrayList(toDelete);
                        IDocBase purchase = null;
                        if (deleteObjects != null)
                        {
                            // The first pending document of the type that matches the price type
                            // is used. If none is pending, the line's own document code becomes
                            // the cut-off.
                            if (historyItem.PriceType == StockPurchasePriceType.INV && deleteObjects.OfType<PurchaseInvoices>().Any())
                            {
                                purchase = deleteObjects.OfType<PurchaseInvoices>().First();
                                previousDocCode = purchase != null ? purchase.DocCode : null;
                            }
                            else if (historyItem.PriceType == StockPurchasePriceType.CP && deleteObjects.OfType<CashPurchases>().Any())
                            {
                                purchase = deleteObjects.OfType<CashPurchases>().First();
                                previousDocCode = purchase != null ? purchase.DocCode : null;
                            }
                            else if (historyItem.PriceType == StockPurchasePriceType.GRN && deleteObjects.OfType<GoodsReceivedNotes>().Any())
                            {
                                purchase = deleteObjects.OfType<GoodsReceivedNotes>().First();
                                previousDocCode = purchase != null ? purchase.DocCode : null;
                            }
                            else if (historyItem.PriceType == StockPurchasePriceType.PO && deleteObjects.OfType<PurchaseOrders>().Any())
                            {
                                purchase = deleteObjects.OfType<PurchaseOrders>().First();
                                previousDocCode = purchase != null ? purchase.DocCode : null;
                            }
                            else if (historyItem.PriceType == StockPurchasePriceType.PR && deleteObjects.OfType<PurchaseRequisitions>().Any())
                            {
                                purchase = deleteObjects.OfType<PurchaseRequisitions>().First();
                                previousDocCode = purchase != null ? purchase.DocCode : null;
                            }
                            else
                                previousDocCode = historyItem.Doc.DocCode;
                        }
                        else
                            previousDocCode = historyItem.Doc.DocCode;

                        // previousDocCode is an exclusive upper bound on document codes. Only
                        // lines from documents whose code sorts before it can become the
                        // replacement.
                        IStockPurchaseItem previousPriceHistory = GetLastPurchaseItem(session, historyItem, previousDocCode);

                        if (previousPriceHistory != null)
                        {
                            // The new record stays in the session for the caller to commit. A
                            // missing document gives a null code and DateTime.MinValue as the
                            // date.
                            StockPurchasePriceHistory priceHistoy = new StockPurchasePriceHistory(session)
                            {
                                Stock = previousPriceHistory.Stock,
                                Creditor = previousPriceHistory.Creditor,
                                UOM = previousPriceHistory.UOM,
                                DocCode = previousPriceHistory.Doc?.DocCode,
                                DocDate = previousPriceHistory.Doc == null ? DateTime.MinValue : previousPriceHistory.Doc.DocDate,
                                PriceType = previousPriceHistory.PriceType,
                                Price = previousPriceHistory.Price,
                                Discount = previousPriceHistory.Discount
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the most recent detail line of the same kind for the same stock, UOM and supplier
        /// whose document code sorts strictly before docCode. Results are ordered by document date,
        /// then by code, newest first.
        /// </summary>
        static IStockPurchaseItem GetLastPurchaseItem(Session session, IStockPurchaseItem purchaseItem, string docCode)
        {
            if (purchaseItem.PriceType == StockPurchasePriceType.INV)
            {
                // The code condition is a string comparison. For example, with docCode "INV-0010",
                // a line on "INV-0009" qualifies, while lines on "INV-0010" or "INV-0011" do not.
                return new XPQuery<PurchaseInvoiceDetails>(session)
                    .Where(o => o.Stock == purchaseItem.Stock && o.UOM == purchaseItem.UOM && o.PurchaseInvoice.Creditor == purchaseItem.Creditor)
                    .Where(o => docCode.CompareTo(o.PurchaseInvoice.PurchaseInvoiceCode) > 0)
                    .OrderByDescending(o => o.PurchaseInvoice.PurchaseInvoiceDate).ThenByDescending(o => o.PurchaseInvoice.PurchaseInvoiceCode)
                    .FirstOrDefault();
            }
            else if (purchaseItem.PriceType == StockPurchasePriceType.CP)
            {
                return new XPQuery<CashPurchaseDetails>(session)
                    .Where(o => o.Stock == purchaseItem.Stock && o.UOM == purchaseItem.UOM && o.CashPurchase.Creditor == purchaseItem.Creditor)
                    .Where(o => docCode.CompareTo(o.CashPurchase.CashPurchaseCode) > 0)
                    .OrderByDescending(o => o.CashPurchase.CashPurchaseDate).ThenByDescending(o => o.CashPurchase.CashPurchaseCode)
                    .FirstOrDefault();
            }
            else if (purchaseItem.PriceType == StockPurchasePriceType.GRN)
            {
                return new XPQuery<GoodsReceivedNoteDetails>(session)
                    .Where(o => o.Stock == purchaseItem.Stock && o.UOM == purchaseItem.UOM && o.GoodsReceivedNote.Creditor == purchaseItem.Creditor)
                    .Where(o => docCode.CompareTo(o.GoodsReceivedNote.GoodsReceivedNoteCode) > 0)
                    .OrderByDescending(o => o.GoodsReceivedNote.GoodsReceivedNoteDate).ThenByDescending(o => o.GoodsReceivedNote.GoodsReceivedNoteCode)
                    .FirstOrDefault();
            }
            else if (purchaseItem.PriceType == StockPurchasePriceType.PO)
            {
                return new XPQuery<PurchaseOrderDetails>(session)
                    .Where(o => o.Stock == purchaseItem.Stock && o.UOM == purchaseItem.UOM && o.PurchaseOrder.Creditor == purchaseItem.Creditor)
                    .Where(o => docCode.CompareTo(o.PurchaseOrder.PurchaseOrderCode) > 0)
                    .OrderByDescending(o => o.PurchaseOrder.PurchaseOrderDate).ThenByDescending(o => o.PurchaseOrder.PurchaseOrderCode)
                    .FirstOrDefault();
            }
            else if (purchaseItem.PriceType == StockPurchasePriceType.PR)
            {
                return new XPQuery<PurchaseRequisitionDetails>(session)
                    .Where(o => o.Stock == purchaseItem.Stock && o.UOM == purchaseItem.UOM && o.PurchaseRequisition.Creditor == purchaseItem.Creditor)
                    .Where(o => docCode.CompareTo(o.PurchaseRequisition.PurchaseRequisitionCode) > 0)
                    .OrderByDescending(o => o.PurchaseRequisition.PurchaseRequisitionDate).ThenByDescending(o => o.PurchaseRequisition.PurchaseRequisitionCode)
                    .FirstOrDefault();
            }
            // Any other price type yields null, so UpdateDeletedPrice creates no replacement
            // record.
            return null;
        }


        /// <summary>
        /// Chooses the purchase cost for a line. It first tries the stored history filtered by the
        /// priority settings. If that finds nothing, it tries the UOM's purchase price and then the
        /// base UOM price scaled by the UOM rate.
        /// </summary>
        public static ItemPrice GetPurchaseCost(Session session, IStockPurchaseItem item)
        {
            // Rounding precision comes from system data and defaults to 2.
            int precision = SystemData.GetSystemData(session, "PurchasePricePrecision", 2);
            // This is the smallest position among enabled priorities of type UOM. FirstOrDefault
            // gives 0 when there is none, and 0 disables the cut-off below.
            int fixedPricePriority = new XPQuery<StockPurchasePricePriority>(session).Where(o => o.Enabled && o.PriceType == StockPurchasePriceType.UOM).OrderBy(o => o.Pos).Select(o => o.Pos).FirstOrDefault();
            // Joins enabled priorities to history records of the same type, keeping only types
            // ranked before the UOM entry. It takes the newest document date and breaks ties by
            // priority position. For example, with UOM at Pos 3, INV at Pos 1 and PO at Pos 2, a
            // later-dated PO record beats INV, and on equal dates INV wins.
            ItemPrice result = (from p in new XPQuery<StockPurchasePricePriority>(session)
                                join h in new XPQuery<StockPurchasePriceHistory>(session) on p.PriceType equals h.PriceType
                                where p.Enabled && h.Stock == item.Stock && h.UOM == item.UOM && h.Creditor == item.Creditor
                                && (fixedPricePriority == 0 || p.Pos < fixedPricePriority)
                                orderby h.DocDate descending, p.Pos
                                select new ItemPrice(h.Price, h.Discount)).FirstOrDefault();
            // A history record whose price is 0 and whose discount is empty counts as no result.
            if (result == null || !result.HasValue)
            {
                // When the UOM is null, the method returns the empty or null history result
                // unchanged.
                if (item.UOM != null)
                {
                    result = new ItemPrice { Price = item.UOM.PurchasePrice, Discount = item.UOM.PurchaseDiscount };
                    // result is never null here. The check only asks whether the UOM supplied a
                    // price or a discount.
                    if (result == null || !result.HasValue)
                    {
                        // This path reads item.Stock.BaseUOM, so it needs a stock with a base UOM.
                        // For example, a base price of 2.50 with Rate 12 gives 30.00 before
                        // RoundUp is applied at the precision.
                        result = new ItemPrice { Price = (item.Stock.BaseUOM.PurchasePrice * item.UOM.Rate).RoundUp(precision), Discount = item.Stock.PurchaseDiscount };
                    }
                    // Only fallback prices are converted. History prices are returned as stored.
                    if (item.Doc is IMultiCurrency && result != null)
                    {
                        var currencyRate = (item.Doc as IMultiCurrency).CurrencyRate;
                        // For example, 30.00 with a currency rate of 4 gives 7.50. A rate of zero
                        // or below is treated as 1.
                        result.Price = (result.Price / (currencyRate > 0 ? currencyRate : 1)).RoundUp(precision);
                    }
                }
            }
            // The result can be null, or an ItemPrice whose HasValue is false when every source is
            // empty.
            return result;
        }

        public StockPurchasePriceHistory(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Stock, UOM, Creditor and PriceType together form the lookup key used by UpdatePrice and
        /// GetPurchaseCost.
        /// </summary>
        [Association("StockPurchasePriceHistoryReferencesStocks"), RuleRequiredField()]
        [ExcelTemplateMember]
        public Stocks Stock
        {
            get { return _Stock; }
            set { SetPropertyValue("Stock", ref _Stock, value); }
        }

        /// <summary>
        /// The UOM choices in the editor are limited to the units listed on the selected stock.
        /// </summary>
        [Association("StockPurchasePriceHistoryReferencesUOMs"), RuleRequiredField()]
        [ExcelTemplateMember]
        [DataSourceProperty("Stock.UOMsCollection")]
        public UOMs UOM
        {
            get { return _UOM; }
            set { SetPropertyValue("UOM", ref _UOM, value); }
        }

        [Association("StockPurchasePriceHistoryReferencesCreditors"), XafDisplayName("Supplier")]
        [ExcelTemplateMember]
        [RuleRequiredField]
        public Creditors Creditor
        {
            get { return _Creditor; }
            set { SetPropertyValue("Creditor", ref _Creditor, value); }
        }

        [ExcelTemplateMember]
        [RuleRequiredField]
        public StockPurchasePriceType PriceType
        {
            get { return _PriceType; }
            set { SetPropertyValue("PriceType", ref _PriceType, value); }
        }


        /// <summary>
        /// UpdateDeletedPrice matches on this code to find the record belonging to a deleted
        /// document.
        /// </summary>
        [ExcelTemplateMember]
        public string DocCode
        {
            get { return _DocCode; }
            set { SetPropertyValue("DocCode", ref _DocCode, value); }
        }

        /// <summary>
        /// UpdatePrice compares this value against the line's document date, and GetPurchaseCost
        /// sorts on it, newest first.
        /// </summary>
        [ExcelTemplateMember]
        [RuleRequiredField, DbType("Date")]
        public DateTime DocDate
        {
            get { return _DocDate; }
            set { SetPropertyValue("DocDate", ref _DocDate, value); }
        }

        [ExcelTemplateMember]
        [RuleRequiredField]
        [SecretCode(), EditorAlias("PricePropertyEditor")]
        public decimal Price
        {
            get { return _Price; }
            set { SetPropertyValue("Price", ref _Price, value); }
        }

        /// <summary>
        /// The discount is kept as text and passed through unparsed. HasValue treats a non-empty
        /// discount as a value even when the price is 0.
        /// </summary>
        [ExcelTemplateMember]
        public string Discount
        {
            get { return _Discount; }
            set { SetPropertyValue("Discount", ref _Discount, value); }
        }
    }

    /// <summary>
    /// Carries a price and discount from GetPurchaseCost to callers. Both constructors start
    /// CurrencyRate at 1.
    /// </summary>
    public class ItemPrice
    {
        public ItemPrice(decimal price, string discount)
            : this()
        {
            Price = price;
            Discount = discount;
            CurrencyRate = 1;
        }

        public ItemPrice()
        {
            CurrencyRate = 1;
        }

        public decimal CurrencyRate { get; set; }
        public decimal Price { get; set; }
        public string Discount { get; set; }

        /// <summary>
        /// MarginRate and IsPricingRule are never set by this class's methods and keep their
        /// defaults, 0 and false, unless a caller assigns them.
        /// </summary>
        public decimal MarginRate { get; set; }
        public bool IsPricingRule { get; set; }

        /// <summary>
        /// A price of 0 with discount "5%" still has a value. A price of 0 with a null or empty
        /// discount does not.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return Price != 0 || !string.IsNullOrEmpty(Discount);
            }
        }

        /// <summary>
        /// This is a null-safe counterpart to HasValue. It returns true for null and for an
        /// instance where HasValue would be false.
        /// </summary>
        public static bool IsNullOrEmpty(ItemPrice price)
        {
            if (price == null)
                return true;
            else
                return price.Price == 0 && string.IsNullOrEmpty(price.Discount);
        }
    }
}
