/*
 * Keeps the price and discount from the most recent sales document for each combination of stock,
 * UOM, customer and sales price type, and uses that history to propose selling prices. UpdatePrice
 * upserts a row when a sales line is saved. UpdateDeletedPrice removes the row tied to a deleted
 * document and rebuilds it from the newest earlier line that GetLastSalesItem finds.
 * GetSellingPrice picks a price from a pricing rule, then from this history ranked by
 * StockSalesPricePriority, then from the UOM's list price. All of them work in the caller's
 * Session and never commit it.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using System;
using System.Collections;
using System.Linq;

namespace PelriNo.BO.Inventory
{
    [SysaVelModule(new[] { ModuleValue.Sales })]
    [ImageName("BO_PriceBook")]
    [NonAuditable]
    [SerializationStrategy(SerializeStrategy.ByID)]
    [DeferredDeletion(false)]
    [ModelDefault("IsCloneable", "True")]
    public class StockSalesPriceHistory : BaseObject
    {
		private decimal _Price;
		private StockSalesPriceType _PriceType;
		private Stocks _Stock;
		private UOMs _UOM;
		private Debtors _Debtor;
		private DateTime _DocDate;
		private string _DocCode;
		private string _Discount;
		
		// Upserts the history row for the line's key and skips any line missing Debtor, Stock or
		// UOM. Doc must be non-null because its code and date are copied.
		public static void UpdatePrice(Session session, IStockSalesItem historyItem)
		{
			if (historyItem.Debtor == null || historyItem.Stock == null || historyItem.UOM == null)
				return;

			var criteria = CriteriaOperator.And(new BinaryOperator("Stock", historyItem.Stock),
				new BinaryOperator("UOM", historyItem.UOM),
				new BinaryOperator("Debtor", historyItem.Debtor),
				new BinaryOperator("PriceType", historyItem.PriceType));

			// InTransaction also matches rows created or changed in this session but not yet
			// committed, so several lines of one document with the same key update a single row
			// instead of adding duplicates.
			var item = session.FindObject<StockSalesPriceHistory>(PersistentCriteriaEvaluationBehavior.InTransaction, criteria);
			if (item == null)
			{
				item = new StockSalesPriceHistory(session)
				{
					Stock = historyItem.Stock,
					Debtor = historyItem.Debtor,
					UOM = historyItem.UOM,
					DocCode = historyItem.Doc.DocCode,
					DocDate = historyItem.Doc.DocDate,
					PriceType = historyItem.PriceType,
					Price = historyItem.Price,
					Discount = historyItem.Discount
				};
			} else
			{
				// An equal date also overwrites, so the last saved of two same-day documents wins,
				// while an older document leaves the newer price in place.
				if (historyItem.Doc.DocDate >= item.DocDate)
				{
					item.DocCode = historyItem.Doc.DocCode;
					item.DocDate = historyItem.Doc.DocDate;
					item.Price = historyItem.Price;
					item.Discount = historyItem.Discount;
				}
			}
		}

		// Handles only the five document price types, and only when the history row still points
		// at this line's document code; otherwise the stored price came from another document and
		// is kept.
		public static void UpdateDeletedPrice(Session session, IStockSalesItem historyItem)
		{
			if (historyItem.Debtor == null || historyItem.Stock == null || historyItem.UOM == null)
				return;

			if (!new StockSalesPriceType[] {
					StockSalesPriceType.INV,
					StockSalesPriceType.CS,
					StockSalesPriceType.DO,
					StockSalesPriceType.SO,
					StockSalesPriceType.QT
				}.Contains(historyItem.PriceType))
				return;

			var criteria = CriteriaOperator.And(new BinaryOperator("Stock", historyItem.Stock),
				new BinaryOperator("UOM", historyItem.UOM),
				new BinaryOperator("Debtor", historyItem.Debtor),
				new BinaryOperator("PriceType", historyItem.PriceType),
				new BinaryOperator("DocCode", historyItem.Doc.DocCode));

			var item = session.FindObject<StockSalesPriceHistory>(criteria);
			if (item == null)
				return;

			item.Delete();

			// get last valid price

			var docCode = string.Empty;
			// If this session is deleting a header document of the matching type, that document's
			// code becomes the upper bound for the search; otherwise the line's own document code
			// is used.
			var deletedObjects = session.GetObjectsToDelete();
			var deleteObjs = new ArrayList(deletedObjects);
			IDocBase iDoc = null;
			if (deleteObjs != null)
			{
				if (historyItem.PriceType == StockSalesPriceType.INV && deleteObjs.OfType<SalesInvoices>().Any())
				{
					iDoc = deleteObjs.OfType<SalesInvoices>().First();
					docCode = iDoc?.DocCode;
				} else if (historyItem.PriceType == StockSalesPriceType.CS && deleteObjs.OfType<CashSales>().Any())
				{
					iDoc = deleteObjs.OfType<CashSales>().First();
					docCode = iDoc?.DocCode;
				} else if (historyItem.PriceType == StockSalesPriceType.DO && deleteObjs.OfType<DeliveryOrders>().Any())
				{
					iDoc = deleteObjs.OfType<DeliveryOrders>().First();
					docCode = iDoc?.DocCode;
				} else if (historyItem.PriceType == StockSalesPriceType.SO && deleteObjs.OfType<SalesOrders>().Any())
				{
					iDoc = deleteObjs.OfType<SalesOrders>().First();
					docCode = iDoc?.DocCode;
				} else if (historyItem.PriceType == StockSalesPriceType.QT && deleteObjs.OfType<Quotations>().Any())
				{
					iDoc = deleteObjs.OfType<Quotations>().First();
					docCode = iDoc?.DocCode;
				}
				else
				{
					docCode = historyItem.Doc.DocCode;
				}
			} else
			{
				docCode = historyItem.Doc.DocCode;
			}

			// If no earlier line remains, the key is left with no history row.
			var lastItem = GetLastSalesItem(session, historyItem, docCode);
			if (lastItem != null)
			{

				// A line without a document gets DateTime.MinValue, so any later UpdatePrice for
				// the key overwrites it.
				item = new StockSalesPriceHistory(session) {
					Stock = lastItem.Stock,
					Debtor = lastItem.Debtor,
					UOM = lastItem.UOM,
					DocCode = lastItem.Doc?.DocCode,
					DocDate = lastItem.Doc == null ? DateTime.MinValue : lastItem.Doc.DocDate,
					PriceType = lastItem.PriceType,
					Price = lastItem.Price,
					Discount = lastItem.Discount
				};
			}
		}

		// Searches the detail lines of the document type that matches PriceType, for the same
		// stock, UOM and customer, whose document code compares lower than docCode. It returns the
		// newest by date, taking the higher code on ties. For docCode INV-0010, INV-0009 qualifies
		// and INV-0011 does not. Any other price type returns null.
		private static IStockSalesItem GetLastSalesItem (Session session, IStockSalesItem salesItem, string docCode)
		{
			if (salesItem.PriceType == StockSalesPriceType.INV)
			{
				var invoice = session.Query<SalesInvoiceDetails>()
					.Where(o => o.Stock == salesItem.Stock
					&& o.UOM == salesItem.UOM
					&& o.SalesInvoice.Debtor == salesItem.Debtor
					&& docCode.CompareTo(o.SalesInvoice.SalesInvoiceCode) > 0
					)
					.OrderByDescending(o => o.SalesInvoice.SalesInvoiceDate)
					.ThenByDescending(o => o.SalesInvoice.SalesInvoiceCode)
					.FirstOrDefault();

				return invoice;
			} else if (salesItem.PriceType == StockSalesPriceType.CS)
			{
				var cs = session.Query<CashSalesDetails>()
					.Where(o => o.Stock == salesItem.Stock
					&& o.UOM == salesItem.UOM
					&& o.CashSales.Debtor == salesItem.Debtor
					&& docCode.CompareTo(o.CashSales.CashSalesCode) > 0
				)
					.OrderByDescending(o => o.CashSales.CashSalesDate)
					.ThenByDescending(o => o.CashSales.CashSalesCode)
					.FirstOrDefault();

				return cs;
			} else if (salesItem.PriceType == StockSalesPriceType.DO)
			{
				var doc = session.Query<DeliveryOrderDetails>()
					.Where(o => o.Stock == salesItem.Stock
					&& o.UOM == salesItem.UOM
					&& o.DeliveryOrder.Debtor == salesItem.Debtor
					&& docCode.CompareTo(o.DeliveryOrder.DeliveryOrderCode) > 0
				)
					.OrderByDescending(o => o.DeliveryOrder.DeliveryOrderDate)
					.ThenByDescending(o => o.DeliveryOrder.DeliveryOrderCode)
					.FirstOrDefault();

				return doc;
			} else if (salesItem.PriceType == StockSalesPriceType.SO)
			{
				var so = session.Query<SalesOrderDetails>()
					.Where(o => o.Stock == salesItem.Stock
					&& o.UOM == salesItem.UOM
					&& o.SalesOrder.Debtor == salesItem.Debtor
					&& docCode.CompareTo(o.SalesOrder.SalesOrderCode) >0
				)
					.OrderByDescending(o => o.SalesOrder.SalesOrderDate)
					.ThenByDescending(o => o.SalesOrder.SalesOrderCode)
					.FirstOrDefault();
				return so;
			}else if (salesItem.PriceType == StockSalesPriceType.QT)
			{
				var qt = session.Query<QuotationDetails>()
					.Where(o => o.Stock == salesItem.Stock
					&& o.UOM == salesItem.UOM
					&& o.Quotation.Debtor == salesItem.Debtor
					&& docCode.CompareTo(o.Quotation.QuotationCode) > 0
				)
					.OrderByDescending(o => o.Quotation.QuotationDate)
					.ThenByDescending(o => o.Quotation.QuotationCode)
					.FirstOrDefault();

				return qt;
			}

			return null;
		}

		// Tries a pricing rule price first, then history, then the UOM list price. The result can
		// be null when nothing matches and the line has no UOM.
		public static ItemPrice GetSellingPrice(Session session, IStockSalesItem salesItem)
        {
			// This is the lowest enabled position of the UOM fixed-price entry. FirstOrDefault
			// yields 0 when there is none, and the history filter treats 0 as no cutoff.
			var fixedPricePriority = (from o in session.Query<StockSalesPricePriority>()
									  where o.Enabled && o.PriceType == StockSalesPriceType.UOM
									  orderby o.Pos
									  select o.Pos).FirstOrDefault();

			ItemPrice fixedPrice = null;

			var pricingRulePriority = (from o in session.Query<StockSalesPricePriority>()
									   where o.Enabled && o.PriceType == StockSalesPriceType.PricingRules
									   orderby o.Pos
									   select o.Pos).FirstOrDefault();
			bool hasPricingRule = false;
			// A position of 0 means the pricing rule entry is disabled or absent, so no rule is
			// consulted.
			if (pricingRulePriority > 0)
			{
				fixedPrice = PricingRulesHelper.GetDebtorPrice(session, salesItem);
				hasPricingRule = fixedPrice != null;
			}

			// History types count only if they rank ahead of the fixed-price entry and, when a
			// rule returned an object, ahead of the pricing rule entry. Sorting by date first
			// means the newest document wins and Pos only breaks ties. Example: with UOM at Pos 3,
			// INV at 1 and QT at 4, QT history is excluded and INV history is used.
			var prices = from p in session.Query<StockSalesPricePriority>()
						 join h in session.Query<StockSalesPriceHistory>() on p.PriceType equals h.PriceType
						 where p.Enabled && h.Stock == salesItem.Stock && h.UOM == salesItem.UOM && h.Debtor == salesItem.Debtor 
							&& (fixedPricePriority == 0 || p.Pos < fixedPricePriority)
							&& (!hasPricingRule || p.Pos < pricingRulePriority)
						 orderby h.DocDate descending, p.Pos
						 select new ItemPrice { Price = h.Price, Discount = h.Discount };

			// The query is evaluated only here, when no rule price with a value was found.
			if (fixedPrice == null || !fixedPrice.HasValue)
				fixedPrice = prices.FirstOrDefault();

			if (fixedPrice == null || !fixedPrice.HasValue)
            {
				var precision = SystemData.GetSystemData<int>(session, "SalesPricePrecision", 2);

				if (salesItem.UOM != null)
				{
					fixedPrice = new ItemPrice { Price = salesItem.UOM.SalesPrice, Discount = salesItem.UOM.SalesDiscount };
					// Without a UOM-level value, the base UOM price is scaled by the UOM rate and
					// paired with the stock's discount: base price 1.50 at rate 12 gives 18.00.
					if (!fixedPrice.HasValue)
					{
						fixedPrice = new ItemPrice { Price = (salesItem.Stock.BaseUOM.SalesPrice * salesItem.UOM.Rate).RoundUp(precision), Discount = salesItem.Stock.SalesDiscount };
					}
					// Only this list-price fallback is converted to the document currency,
					// dividing by its rate (or by 1 when the rate is not positive): 18.00 at rate
					// 4 gives 4.50. Rule and history prices are returned unconverted.
					if (salesItem.Doc is IMultiCurrency && fixedPrice != null)
					{
						var rate = (salesItem.Doc as IMultiCurrency).CurrencyRate;
						fixedPrice.Price = (fixedPrice.Price / (rate > 0 ? rate : 1)).RoundUp(precision);
					}
				}
			}
			
			return fixedPrice;
        }

		public StockSalesPriceHistory(Session session) : base(session) { }

		[Association("StockSalesPriceHistoryReferencesStocks")]
		[RuleRequiredField]
		[ExcelTemplateMember]
		public Stocks Stock
		{
			get { return _Stock; }
			set
            {
				SetPropertyValue<Stocks>("Stock", ref _Stock, value);
            }
		}

		[Association("StockSalesPriceHistoryReferencesUOMs")]
		[RuleRequiredField]
		[DataSourceProperty("Stock.UOMsCollection")]
		[ExcelTemplateMember]
		public UOMs UOM
		{
			get { return _UOM; }
			set
			{
				SetPropertyValue<UOMs>("UOM", ref _UOM, value);
			}
		}

		[Association("StockSalesPriceHistoryReferencesDebtors")]
		[RuleRequiredField]
		[XafDisplayName("Customer")]
		[ExcelTemplateMember]
		public Debtors Debtor
		{
			get { return _Debtor; }
			set
			{
				SetPropertyValue<Debtors>("Debtor", ref _Debtor, value);
			}
		}

		[RuleRequiredField]
		[ExcelTemplateMember]
		public StockSalesPriceType PriceType
		{
			get { return _PriceType; }
			set
			{
				SetPropertyValue<StockSalesPriceType>("PriceType", ref _PriceType, value);
			}
		}

		[ExcelTemplateMember]
		public string DocCode
		{
			get { return _DocCode; }
			set
			{
				SetPropertyValue<string>("DocCode", ref _DocCode, value);
			}
		}

		// The column stores the date only, so stored rows compare at day level in UpdatePrice.
		[DbType("Date")]
		[RuleRequiredField]
		[ExcelTemplateMember]
		public DateTime DocDate
		{
			get { return _DocDate; }
			set { SetPropertyValue("DocDate", ref _DocDate, value); }
		}



		[SecretCode]
		[RuleRequiredField]
		[EditorAlias("PricePropertyEditor")]
		[ExcelTemplateMember]
		public decimal Price
		{
			get { return _Price; }
			set { SetPropertyValue("Price", ref _Price, value); }
		}

		// Discount is free text, copied unchanged from sales lines or from the stock or UOM.
		[ExcelTemplateMember]
		public string Discount
		{
			get { return _Discount; }
			set { SetPropertyValue("Discount", ref _Discount, value); }
		}
	}
}
