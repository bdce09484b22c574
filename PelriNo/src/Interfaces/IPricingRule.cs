/*
 * A pricing rule made of a discount held as text, a custom price and a pricing type.
 */
using PelriNo.BO.PriceGroup;

namespace PelriNo.Interfaces
{
    public interface IPricingRule
    {
        string Discount { get; set; }
        decimal CustomPrice { get; set; }
        PricingType PriceType { get; set; }
    }
}
