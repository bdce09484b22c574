namespace PelriNo.Common
{
    /// <summary>
    /// Document that brings serial-numbered stock in and takes it out.
    /// </summary>
    public interface ISerialNumberDocStockInOut
    {
    }
}
