namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Object that decides whether its changes go to the audit trail.
    /// </summary>
    public interface IIsObjectToAudit
    {
        bool IsObjectToAudit();
    }
}
