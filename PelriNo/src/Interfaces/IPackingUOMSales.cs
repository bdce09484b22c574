namespace PelriNo.Interfaces
{
    /// <summary>
    /// Sales line that is entered in packing units.
    /// </summary>
    public interface IPackingUOMSales
    {
    }
}
