namespace PelriNo.Common
{
    /// <summary>
    /// Transfer line that moves serial-numbered stock between locations.
    /// </summary>
    public interface ISerialNumberStockTransferDetail
    {
    }
}
