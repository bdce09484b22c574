namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Master record whose code is generated automatically.
    /// </summary>
    public interface IAutoCode
    {
        string UniqueCode { get; }
    }
}
