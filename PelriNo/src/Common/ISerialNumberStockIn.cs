namespace PelriNo.Common
{
    /// <summary>
    /// Line that brings serial-numbered stock in.
    /// </summary>
    public interface ISerialNumberStockIn
    {
    }
}
