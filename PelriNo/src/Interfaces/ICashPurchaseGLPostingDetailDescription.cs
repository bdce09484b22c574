namespace PelriNo.Interfaces
{
    /// <summary>
    /// Cash purchase line that gives its own description to its ledger postings.
    /// </summary>
    public interface ICashPurchaseGLPostingDetailDescription : PelriNo.BO.IGLPostingDetailDescription
    {
    }
}
