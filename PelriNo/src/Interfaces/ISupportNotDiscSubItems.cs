namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document whose bundle sub-items are not discounted.
    /// </summary>
    public interface ISupportNotDiscSubItems
    {
    }
}
