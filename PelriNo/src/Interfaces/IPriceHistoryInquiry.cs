/*
 * Single-method contract that runs a price history inquiry and returns nothing.
 */
namespace PelriNo.Interfaces
{
    public interface IPriceHistoryInquiry
    {
        void Inquiry();
    }
}
