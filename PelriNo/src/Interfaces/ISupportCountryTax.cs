/*
 * Exposes country tax properties as a single read-only string.
 */
namespace PelriNo.Interfaces
{
    public interface ISupportCountryTax
    {
        string TaxProperties { get; }
    }
}
