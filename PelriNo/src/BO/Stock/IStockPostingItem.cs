namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Line posted to the stock ledger.
    /// </summary>
    public interface IStockPostingItem : IStockTransactionItem, ISupportNetAmount
    {
    }
}
