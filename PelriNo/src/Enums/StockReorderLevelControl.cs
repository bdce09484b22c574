/*
 * Allow 0, Block 1, Warning 2 and NeedPassword 3 are implicit; None is set explicitly to 4.
 */
namespace PelriNo.Enums
{
    public enum StockReorderLevelControl
    {
        Allow,Block,Warning,NeedPassword,
        None = 4,
    }
}
