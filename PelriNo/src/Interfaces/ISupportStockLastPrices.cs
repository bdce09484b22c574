namespace PelriNo.Interfaces
{
    /// <summary>
    /// Stock document whose lines look up the item's last prices.
    /// </summary>
    public interface ISupportStockLastPrices
    {
    }
}
