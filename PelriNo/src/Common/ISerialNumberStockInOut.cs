namespace PelriNo.Common
{
    /// <summary>
    /// Line that brings serial-numbered stock in or takes it out.
    /// </summary>
    public interface ISerialNumberStockInOut
    {
    }
}
