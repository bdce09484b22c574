namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document that takes a project on its header.
    /// </summary>
    public interface ISupportProjectHeader
    {
    }
}
