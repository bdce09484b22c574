namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document of the purchase module.
    /// </summary>
    public interface IIsPurchaseType
    {
    }
}
