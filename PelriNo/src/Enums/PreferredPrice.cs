/*
 * Two price preferences: LowerPrice is 0 and HigherPrice is 1.
 */
namespace PelriNo.Enums
{
    public enum PreferredPrice
    {
        LowerPrice,
        HigherPrice
    }
}
