namespace PelriNo.Interfaces
{
    /// <summary>
    /// Sales document that can be transferred to another sales document.
    /// </summary>
    public interface ITransferableSalesDoc : ITransferableDoc
    {
    }
}
