/*
 * Settable tax-inclusive flag for the implementing record.
 */
namespace PelriNo.Interfaces
{
    public interface ITaxInclusive
    {
        bool IsTaxInclusive { get; set; }
    }
}
