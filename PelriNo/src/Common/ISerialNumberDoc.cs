namespace PelriNo.Common
{
    /// <summary>
    /// Document whose lines carry serial numbers.
    /// </summary>
    public interface ISerialNumberDoc : ISerialNumberDocBase
    {
    }
}
