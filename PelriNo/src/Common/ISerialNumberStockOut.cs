namespace PelriNo.Common
{
    /// <summary>
    /// Line that takes serial-numbered stock out.
    /// </summary>
    public interface ISerialNumberStockOut
    {
    }
}
