namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document or master record whose printout carries a group footer.
    /// </summary>
    public interface ISupportGroupFooter
    {
    }
}
