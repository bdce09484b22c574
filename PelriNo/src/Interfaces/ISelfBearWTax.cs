/*
 * Read-only IsSelfBearWTax flag for records that carry WTax.
 */
namespace PelriNo.Interfaces
{
    public interface ISelfBearWTax
    {
        bool IsSelfBearWTax { get; }
    }
}
