/*
 * IsBadDebt and IsBadDebtRecovery sit in separate interfaces, so a type can implement either one
 * alone.
 */
namespace PelriNo.Interfaces
{
    public interface IBadDebt
    {
        bool IsBadDebt { get; }
    }

    public interface IBadDebtRecovery
    {
        bool IsBadDebtRecovery { get; }
    }
}
