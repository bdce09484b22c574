namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Master record with a display name.
    /// </summary>
    public interface IEntityName
    {
        string Name { get; }
    }
}
