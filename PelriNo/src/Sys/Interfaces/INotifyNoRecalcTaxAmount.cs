namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Line whose tax amount is not recalculated when its amounts change.
    /// </summary>
    public interface INotifyNoRecalcTaxAmount
    {
    }
}
