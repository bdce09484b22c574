namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Document whose lines post to the stock ledger.
    /// </summary>
    public interface IStockPostingDoc
    {
    }
}
