/*
 * Exposes a net amount, its local counterpart and an integer position.
 */
namespace PelriNo.Interfaces
{
    public interface IAmountLocalAdjustment
    {
        decimal NetAmount { get; }
        decimal NetAmountLocal { get; }
        int Pos { get; }
    }
}
