/*
 * Method that reports whether a document is taxable.
 */
namespace PelriNo.Interfaces
{
    public interface ITaxableDoc
    {
        bool IsTaxable();
    }
}
