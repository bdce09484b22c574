/*
 * Five pricing enums, each with explicit values from 0, covering the group type, the price
 * direction, which debtors and which stocks a rule targets, and the pricing type.
 */
namespace PelriNo.BO.PriceGroup
{
    public enum PriceGroupType
    {
        ByItem = 0,
        ByPercentage = 1
    }
    public enum PriceMode
    {
        Decrease = 0,
        Increase = 1,
    }
    public enum PricingRuleTargetDebtor
    {
        Everyone = 0,
        PriceGroup = 1,
        Debtor = 2,
        DebtorCategory = 3
    }
    public enum PricingRuleTargetStock
    {
        AllStocks = 0,
        StockCategory = 1,
        StockGroup = 2,
        StockClass = 3,
        Stock = 4,
    }
    public enum PricingType
    {
        Custom = 0,
        HighestPrice = 1,
        LowestPrice = 2,
    }
}
