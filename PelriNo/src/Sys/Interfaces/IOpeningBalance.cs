namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Document entered as an opening balance.
    /// </summary>
    public interface IOpeningBalance
    {
    }
}
