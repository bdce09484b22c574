namespace PelriNo.Interfaces
{
    /// <summary>
    /// Purchase document that can be transferred to another purchase document.
    /// </summary>
    public interface ITransferablePurchaseDoc : ITransferableDoc
    {
    }
}
