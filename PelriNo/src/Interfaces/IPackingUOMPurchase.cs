namespace PelriNo.Interfaces
{
    /// <summary>
    /// Purchase line that is entered in packing units.
    /// </summary>
    public interface IPackingUOMPurchase
    {
    }
}
