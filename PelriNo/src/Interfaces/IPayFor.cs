namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document that a payment is made for (knocked off against).
    /// </summary>
    public interface IPayFor : IKnockoffObject
    {
    }
}
