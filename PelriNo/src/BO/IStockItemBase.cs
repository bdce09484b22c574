namespace PelriNo.BO
{
    /// <summary>
    /// Object that refers to a stock item.
    /// </summary>
    public interface IStockItemBase
    {
    }
}
