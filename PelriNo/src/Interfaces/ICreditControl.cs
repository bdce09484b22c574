namespace PelriNo.Interfaces
{
    /// <summary>
    /// Document checked against the customer's credit limit for the credit it needs.
    /// </summary>
    public interface ICreditControl
    {
        decimal CreditRequired { get; }
    }
}
