namespace PelriNo.BO
{
    /// <summary>
    /// Document built on the common document base.
    /// </summary>
    public interface ISupportDocBase : IDocBase
    {
    }
}
