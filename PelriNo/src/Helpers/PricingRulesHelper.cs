/*
 * Works out the debtor-specific selling price for a sales line from active pricing rules.
 * GetPricingRuleCriteria builds an XPO criteria from the line's document date and currency, its
 * debtor and its stock. GetPricingRuleItems loads the matching rules as PricingRuleItem objects,
 * ranks them and resolves each price. GetDebtorPrice picks one rule and converts its price to the
 * line's UOM. Highest and lowest prices come from past sales document details for the UOM. The
 * settings are read through SystemData on each call.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;
using PelriNo.BO.PriceGroup;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Enums;
using PelriNo.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.Helpers
{
    public static class PricingRulesHelper
    {
        /// <summary>
        /// Returns null when the line has no UOM or no rule matches; otherwise the returned price
        /// is flagged IsPricingRule.
        /// </summary>
        public static BO.Inventory.ItemPrice GetDebtorPrice(Session session, BO.IStockSalesItem item)
        {
            if (item.UOM == null)
                return null;

            var pricingRuleItems = GetPricingRuleItems(session, item);

            PricingRuleItem rule;
            // Ranks by Priority ascending, then the largest MinQty. Among the remaining ties, the
            // setting decides whether the higher or the lower CustomPrice wins.
            var preferredPrice = SystemData.GetSystemData(session, "PreferredSellingPrice", PreferredPrice.HigherPrice);
            if (preferredPrice == PreferredPrice.HigherPrice)
                rule = pricingRuleItems.OrderBy(o => o.Priority).ThenByDescending(o => o.MinQty).ThenByDescending(o => o.CustomPrice).FirstOrDefault();
            else
                rule = pricingRuleItems.OrderBy(o => o.Priority).ThenByDescending(o => o.MinQty).ThenBy(o => o.CustomPrice).FirstOrDefault();

            var useMergeDebtorPricingRules = SystemData.GetSystemData(session, "UseMergeDebtorPricingRules", false);
            if (useMergeDebtorPricingRules)
            {
                // With merging on, the chosen rule takes the first non-empty Discount in list
                // order, which is MinQty descending. If no rule has a discount, this sets it to
                // null.
                if (pricingRuleItems.Count() > 0)
                    rule.Discount = pricingRuleItems.Where(o => !string.IsNullOrEmpty(o.Discount)).FirstOrDefault()?.Discount;
            }

            BO.Inventory.ItemPrice rtn = null;

            if (rule != null)
            {
                // Rules without a UOM apply their price as is. A rule priced in the base UOM is
                // scaled by the line UOM's rate: 2.00 per base unit with a rate-12 UOM gives
                // 24.00. Any other UOM uses the price unchanged.
                if (rule.UOM != null)
                    rtn = new BO.Inventory.ItemPrice
                    {
                        Discount = rule.Discount,
                        Price = rule.UOM == item.UOM ? rule.CustomPrice : (rule.UOM.IsBaseUOM ? rule.CustomPrice * item.UOM.Rate : rule.CustomPrice),
                        IsPricingRule = true
                    };
                else
                    rtn = new BO.Inventory.ItemPrice
                    {
                        Discount = rule.Discount,
                        Price = rule.CustomPrice,
                        IsPricingRule = true
                    };
            }

            return rtn;
        }

        /// <summary>
        /// Gives an empty array when the line has no UOM, so callers can count and sort safely. The
        /// items are plain copies, so the Priority and CustomPrice changes below never touch the
        /// stored rules.
        /// </summary>
        public static IEnumerable<PricingRuleItem> GetPricingRuleItems(Session session, BO.IStockSalesItem item)
        {
            if (item.UOM == null)
                return new PricingRuleItem[] { };
            var criteria = GetPricingRuleCriteria(session, item);
            var rules = new XPCollection<DebtorPricingRules>(session, criteria);

            var pricingRuleItems = rules.Select(obj =>
                new PricingRuleItem
                {
                    Description = obj.Description,
                    Discount = obj.Discount,
                    UOM = obj.UOM,
                    MinQty = obj.MinQty,
                    PriceType = obj.PriceType,
                    CustomPrice = obj.CustomPrice,
                    MarginRate = obj.MarginRate,
                    ValidFrom = obj.ValidDateFrom,
                    ValidTo = obj.ValidDateTo,
                    ApplyToDebtor = obj.ApplyToDebtor,
                    ApplyToStock = obj.ApplyToStock
                }).ToList();

            foreach (var rule in pricingRuleItems)
            {
                // Priority 1 is a rule aimed at both a debtor and a stock, 2 is debtor-specific
                // only, and 3 is everything else.
                if (rule.ApplyToDebtor == PricingRuleTargetDebtor.Debtor && rule.ApplyToStock == PricingRuleTargetStock.Stock)
                    rule.Priority = 1;
                else if (rule.ApplyToDebtor == PricingRuleTargetDebtor.Debtor)
                    rule.Priority = 2;
                else
                    rule.Priority = 3;
                // HighestPrice and LowestPrice rules get their CustomPrice from past sales of the
                // line's UOM, replacing the stored value.
                if (rule.PriceType == PricingType.HighestPrice)
                {
                    rule.CustomPrice = GetHighestSellingPrice(session, item.UOM);
                }
                else if (rule.PriceType == PricingType.LowestPrice)
                {
                    rule.CustomPrice = GetLowestSellingPrice(session, item.UOM);
                }

                // A non-zero MarginRate overrides any price set above, but only when the stock has
                // a last purchase cost. For example, cost 10 and margin 0.25 give 12.5 per base
                // unit; times a UOM rate of 6 that is 75.
                if (rule.MarginRate != 0 && item.Stock != null)
                {
                    var LastPurchasePriceWithLandingCost = item.Stock.LastPurchasePriceWithLandingCost;
                    if (LastPurchasePriceWithLandingCost != 0 && item.UOM != null)
                        rule.CustomPrice = (LastPurchasePriceWithLandingCost + LastPurchasePriceWithLandingCost * rule.MarginRate) * item.UOM.Rate;
                }
            }
            // The final order is MinQty descending. Because LINQ sorts are stable, rules with
            // equal MinQty keep their Priority order.
            pricingRuleItems = pricingRuleItems.OrderBy(o => o.Priority).OrderByDescending(o => o.MinQty).ToList();
            return pricingRuleItems;
        }

        /// <summary>
        /// The result ANDs four groups: validity, debtor targets, stock targets and UOM/quantity.
        /// forViewOnly loosens the quantity test. IsF4ApplyPricingRule also lets price groups
        /// flagged ShowToEveryone match.
        /// </summary>
        public static CriteriaOperator GetPricingRuleCriteria(Session session, BO.IStockSalesItem item, bool forViewOnly = false, bool IsF4ApplyPricingRule = false)
        {
            bool useMultiUOMToFollowBaseUOMPricingRule = SystemData.GetSystemData(session, "UseMultiUOMToFollowBaseUOMPricingRule", false);
            // Quantity in base units, for example Qty 2 of a rate-12 UOM gives 24. Without a UOM
            // the rate is taken as 1.
            var itemQuantity = item.Qty * (item.UOM == null ? 1 : item.UOM.Rate);
            UOMs baseUOM = null;
            // Without a document, today's date is used. The currency is the document's own when it
            // is multi-currency, otherwise the local currency.
            DateTime docDate = item.Doc == null ? DateTime.Today : item.Doc.DocDate.Date;
            Currencies currency = null;
            if (item.Doc is IMultiCurrency)
                currency = ((IMultiCurrency)item.Doc).Currency;
            if (currency == null)
                currency = Currencies.GetLocalCurrency(session);
            var normalRuleFilters = new GroupOperator(
                    CriteriaOperator.Parse(@"IsActive = True 
            And (ValidDateFrom Is Null Or ValidDateFrom<=?) 
            And (ValidDateTo Is Null Or ValidDateTo>=?) 
            And Currency=?", new object[] { docDate, docDate, currency }));

            // Debtor targets are alternatives: rules for everyone, plus this debtor, its price
            // group and its category when set.
            var pricingRuleTargets = new GroupOperator(GroupOperatorType.Or, new BinaryOperator("ApplyToDebtor", PricingRuleTargetDebtor.Everyone));

            if (item.Debtor != null)
            {
                var result = session.QueryInTransaction<Debtors>().Where(o => o.Id == item.Debtor.Id).Select(o => new
                {
                    PriceGroup = o.PriceGroup,
                    Category = o.Category
                }).FirstOrDefault();

                pricingRuleTargets.Operands.Add(new BinaryOperator("Debtor", item.Debtor));

                if (result.PriceGroup != null)
                    pricingRuleTargets.Operands.Add(new BinaryOperator("PriceGroup", result.PriceGroup));

                if (result.Category != null)
                    pricingRuleTargets.Operands.Add(new BinaryOperator("DebtorCategory", result.Category));

                if (IsF4ApplyPricingRule)
                    pricingRuleTargets.Operands.Add(new BinaryOperator("PriceGroup.ShowToEveryone", true));
            }

            // Stock targets match the same way: all stocks, this stock, or its category, group or
            // class when set.
            var pricingRuleTargetsForStock = new GroupOperator(GroupOperatorType.Or, new BinaryOperator("ApplyToStock", PricingRuleTargetStock.AllStocks));

            if (item.Stock != null)
            {
                pricingRuleTargetsForStock.Operands.Add(CriteriaOperator.Parse(@"Stock=?", item.Stock));
                var stockCategoriesGroups = session.QueryInTransaction<Stocks>().Where(o => o.Id == item.Stock.Id).Select(o => new
                {
                    Category = o.Category,
                    Group = o.Group,
                    Class = o.Class
                }).FirstOrDefault();

                if (stockCategoriesGroups.Category != null)
                {
                    pricingRuleTargetsForStock.Operands.Add(CriteriaOperator.Parse(@"StockCategory=?", stockCategoriesGroups.Category));
                }
                if (stockCategoriesGroups.Group != null)
                {
                    pricingRuleTargetsForStock.Operands.Add(CriteriaOperator.Parse(@"StockGroup=?", stockCategoriesGroups.Group));
                }
                if (stockCategoriesGroups.Class != null)
                {
                    pricingRuleTargetsForStock.Operands.Add(CriteriaOperator.Parse(@"StockClass=?", stockCategoriesGroups.Class));
                }
                if (item.Stock.BaseUOM != null)
                    baseUOM = item.Stock.BaseUOM;
            }
            if (forViewOnly)
            {
                // For viewing, no-UOM rules and rules for the line's UOM match at any MinQty.
                // Base-UOM rules still need MinQty at or below the base quantity. With the
                // follow-base setting, the base UOM replaces the line's UOM in the second test.
                var uomQtyFilters = new GroupOperator(GroupOperatorType.Or,
                  CriteriaOperator.Parse(@"UOM Is Null"),
                  CriteriaOperator.Parse(@"UOM =?", useMultiUOMToFollowBaseUOMPricingRule ? baseUOM : item.UOM),
                  CriteriaOperator.Parse(@"UOM =? And MinQty<=?", baseUOM, itemQuantity));

                var mergedFilters = new GroupOperator(GroupOperatorType.And,
                    normalRuleFilters,
                    pricingRuleTargets,
                    pricingRuleTargetsForStock,
                    uomQtyFilters);
                return mergedFilters;
            }
            else
            {
                // For pricing, no-UOM rules compare MinQty against the base quantity. UOM rules
                // use the base UOM and base quantity when the follow-base setting is on. Otherwise
                // they use the line's UOM and its own Qty.
                var uomQtyFilters = new GroupOperator(GroupOperatorType.Or,
                   CriteriaOperator.Parse(@"UOM Is Null And MinQty<=?", itemQuantity),
                   CriteriaOperator.Parse(@"UOM =? And MinQty<=?", useMultiUOMToFollowBaseUOMPricingRule ? baseUOM : item.UOM, useMultiUOMToFollowBaseUOMPricingRule ? itemQuantity : item.Qty));

                var mergedFilters = new GroupOperator(GroupOperatorType.And,
                    normalRuleFilters,
                    pricingRuleTargets,
                    pricingRuleTargetsForStock,
                    uomQtyFilters);
                return mergedFilters;
            }
        }

        /// <summary>
        /// Extension for a single rule. Custom uses the stored price, and the two history types
        /// look up past sales. Other price types leave Price unset, and MarginRate is not applied
        /// here.
        /// </summary>
        public static BO.Inventory.ItemPrice GetItemPrice(this IPricingRule rule, UOMs uom, Session session)
        {
            var rtn = new BO.Inventory.ItemPrice
            {
                Discount = rule.Discount
            };

            if (rule.PriceType == PricingType.Custom)
                rtn.Price = rule.CustomPrice;
            else if (rule.PriceType == PricingType.HighestPrice)
            {
                rtn.Price = GetHighestSellingPrice(session, uom);
            }
            else if (rule.PriceType == PricingType.LowestPrice)
            {
                rtn.Price = GetLowestSellingPrice(session, uom);
            }

            return rtn;
        }

        private static decimal GetHighestSellingPrice(Session session, UOMs uom)
        {
            // The setting is a comma-separated list of document type names matched by substring.
            // When empty, it defaults to all five types.
            var doctypes = SystemData.GetSystemData<string>(session, "GetHighestSellingPriceFrom", null);
            if (string.IsNullOrEmpty(doctypes))
                doctypes = "Quotations, SalesOrders, DeliveryOrders, SalesInvoices, CashSales";

            decimal price = 0;

            // The first included type sets the running value outright, and each later type keeps
            // the larger value.
            if (doctypes.Contains(nameof(Quotations)))
            {
                price = session.Query<QuotationDetails>().Where(o => o.UOM == uom).Max(o => o.UnitPrice);
            }
            if (doctypes.Contains(nameof(SalesOrders)))
            {
                price = Math.Max(price, session.Query<SalesOrderDetails>().Where(o => o.UOM == uom).Max(o => o.UnitPrice));
            }
            if (doctypes.Contains(nameof(DeliveryOrders)))
            {
                price = Math.Max(price, session.Query<DeliveryOrderDetails>().Where(o => o.UOM == uom).Max(o => o.UnitPrice));
            }
            if (doctypes.Contains(nameof(BO.Sales.SalesInvoices)))
            {
                price = Math.Max(price, session.Query<SalesInvoiceDetails>().Where(o => o.UOM == uom).Max(o => o.UnitPrice));
            }
            if (doctypes.Contains(nameof(BO.Sales.CashSales)))
            {
                price = Math.Max(price, session.Query<CashSalesDetails>().Where(o => o.UOM == uom).Max(o => o.UnitPrice));
            }
            return price;
        }

        private static decimal GetLowestSellingPrice(Session session, UOMs uom)
        {
            // Reads the same document-type setting as the highest-price lookup.
            var doctypes = SystemData.GetSystemData<string>(session, "GetHighestSellingPriceFrom", null);
            if (string.IsNullOrEmpty(doctypes))
                doctypes = "Quotations, SalesOrders, DeliveryOrders, SalesInvoices, CashSales";

            // decimal.MaxValue is a sentinel. If no listed type is included, the method returns 0
            // rather than MaxValue.
            decimal price = decimal.MaxValue;

            if (doctypes.Contains(nameof(Quotations)))
            {
                price = session.Query<QuotationDetails>().Where(o => o.UOM == uom).Min(o => o.UnitPrice);
            }
            if (doctypes.Contains(nameof(SalesOrders)))
            {
                price = Math.Min(price, session.Query<SalesOrderDetails>().Where(o => o.UOM == uom).Min(o => o.UnitPrice));
            }
            if (doctypes.Contains(nameof(DeliveryOrders)))
            {
                price = Math.Min(price, session.Query<DeliveryOrderDetails>().Where(o => o.UOM == uom).Min(o => o.UnitPrice));
            }
            if (doctypes.Contains(nameof(BO.Sales.SalesInvoices)))
            {
                price = Math.Min(price, session.Query<BO.Sales.SalesInvoiceDetails>().Where(o => o.UOM == uom).Min(o => o.UnitPrice));
            }
            if (doctypes.Contains(nameof(BO.Sales.CashSales)))
            {
                price = Math.Min(price, session.Query<BO.Sales.CashSalesDetails>().Where(o => o.UOM == uom).Min(o => o.UnitPrice));
            }
            return price == decimal.MaxValue ? 0 : price;
        }

    }

}
