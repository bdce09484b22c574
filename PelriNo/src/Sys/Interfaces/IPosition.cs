namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Line kept in order by its position.
    /// </summary>
    public interface IPosition
    {
        int Pos { get; set; }
    }
}
