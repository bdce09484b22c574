namespace PelriNo.Common
{
    /// <summary>
    /// Transfer document that moves serial-numbered stock between locations.
    /// </summary>
    public interface ISerialNumberStockTransfer
    {
    }
}
