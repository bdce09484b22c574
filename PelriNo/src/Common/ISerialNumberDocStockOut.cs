namespace PelriNo.Common
{
    /// <summary>
    /// Document that takes serial-numbered stock out.
    /// </summary>
    public interface ISerialNumberDocStockOut
    {
    }
}
