namespace PelriNo.Common
{
    /// <summary>
    /// Document that brings serial-numbered stock in.
    /// </summary>
    public interface ISerialNumberDocStockIn
    {
    }
}
