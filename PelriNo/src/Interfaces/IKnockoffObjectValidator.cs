/*
 * Single-method contract for a validator that reads knock-off object values and returns nothing.
 */
namespace PelriNo.Interfaces
{
    public interface IKnockoffObjectValidator
    {
        void ReadKnockoffObjectValues();
    }
}
