namespace PelriNo.Interfaces
{
    /// <summary>
    /// Customer payment or credit that is knocked off against receivables.
    /// </summary>
    public interface IARKnockoffPayment : IKnockoffPayment
    {
    }
}
