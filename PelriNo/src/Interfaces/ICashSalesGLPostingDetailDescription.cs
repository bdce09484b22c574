namespace PelriNo.Interfaces
{
    /// <summary>
    /// Cash sales line that gives its own description to its ledger postings.
    /// </summary>
    public interface ICashSalesGLPostingDetailDescription : PelriNo.BO.IGLPostingDetailDescription
    {
    }
}
