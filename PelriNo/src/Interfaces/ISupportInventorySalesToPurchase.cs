namespace PelriNo.Interfaces
{
    /// <summary>
    /// Sales document that can be transferred to a purchase document.
    /// </summary>
    public interface ISupportInventorySalesToPurchase
    {
    }
}
