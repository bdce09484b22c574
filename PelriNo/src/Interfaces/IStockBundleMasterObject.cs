namespace PelriNo.Interfaces
{
    /// <summary>
    /// Stock document whose lines can hold bundled items.
    /// </summary>
    public interface IStockBundleMasterObject
    {
    }
}
