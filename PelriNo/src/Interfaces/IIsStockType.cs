namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document of the stock module.
    /// </summary>
    public interface IIsStockType
    {
    }
}
