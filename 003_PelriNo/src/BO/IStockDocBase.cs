namespace PelriNo.BO
{
    /// <summary>
    /// Document that posts stock movements.
    /// </summary>
    public interface IStockDocBase : IBaseObject, IDocDate, ISupportStockPosting
    {}
}
