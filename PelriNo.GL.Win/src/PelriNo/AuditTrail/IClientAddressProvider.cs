namespace PelriNo.AuditTrail
{
    /// <summary>
    /// Where the user works from, as the audit trail records it.
    /// </summary>
    public interface IClientAddressProvider
    {
        string IpAddress { get; }

        string MachineName { get; }
    }
}
