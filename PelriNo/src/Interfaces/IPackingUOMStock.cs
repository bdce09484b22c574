namespace PelriNo.Interfaces
{
    /// <summary>
    /// Stock line that is entered in packing units.
    /// </summary>
    public interface IPackingUOMStock
    {
    }
}
