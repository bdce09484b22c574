namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Entry in the order in which stock prices are looked up.
    /// </summary>
    public interface IStockPricePriority
    {
    }
}
