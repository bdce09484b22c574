namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Object that names itself in the audit trail.
    /// </summary>
    public interface IAuditObjectDisplayText
    {
        string GetDisplayText();
    }
}
