namespace PelriNo.Interfaces
{
    /// <summary>
    /// Supplier payment or credit that is knocked off against payables.
    /// </summary>
    public interface IAPKnockoffPayment : IKnockoffPayment
    {
    }
}
