namespace PelriNo.BO
{
    /// <summary>
    /// Document that posts stock movements.
    /// </summary>
    public interface IStockDocBase : IDocBase, ISupportStockPosting
    {
    }
}
