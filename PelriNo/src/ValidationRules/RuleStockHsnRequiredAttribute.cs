/*
 * Maps a StockHsnTargetModule to the system option and criteria used by RuleStockHsnRequired, with
 * true as the option default. StockItem checks its own HSN, while the purchase, sales and stocks
 * modules check the linked Stock's HSN and let rows without a stock pass. For example, SalesModule
 * gives option CompulsoryHsnInSales with criteria IsNull(Stock) Or Not IsNullOrEmpty(Stock.HSN).
 */
using System;

namespace PelriNo.ValidationRules
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RuleStockHsnRequiredAttribute : RuleCriteriaBySystemOptionAttribute
    {
        public RuleStockHsnRequiredAttribute(StockHsnTargetModule module)
            : base(GetSystemOptionByModule(module), GetCriteriaByModule(module), true)
        {
        }

        protected new IRuleStockHsnRequiredProperties Properties => (IRuleStockHsnRequiredProperties)base.Properties;

        protected override Type PropertiesType => typeof(RuleStockHsnRequiredProperties);

        protected override Type RuleType => typeof(RuleStockHsnRequired);

        private static string GetCriteriaByModule(StockHsnTargetModule module)
        {
            if (module == StockHsnTargetModule.StockItem)
                return "Not IsNullOrEmpty(HSN)";

            return "IsNull(Stock) Or Not IsNullOrEmpty(Stock.HSN)";
        }
        private static string GetSystemOptionByModule(StockHsnTargetModule module)
        {
            if (module == StockHsnTargetModule.PurchasesModule)
                return "CompulsoryHsnInPurchases";
            if (module == StockHsnTargetModule.SalesModule)
                return "CompulsoryHsnInSales";
            if (module == StockHsnTargetModule.StocksModule)
                return "CompulsoryHsnInStocks";
            if (module == StockHsnTargetModule.StockItem)
                return "CompulsoryHsnInStockItem";
            // Any other enum value throws while the attribute is being constructed.
            throw new InvalidOperationException("Unknow module " + module.ToString());
        }
    }

}
