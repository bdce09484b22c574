namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Column whose values are loaded when first read.
    /// </summary>
    public interface IDelayedColumn
    {
    }
}
