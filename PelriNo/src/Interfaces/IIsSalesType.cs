namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document of the sales module.
    /// </summary>
    public interface IIsSalesType
    {
    }
}
