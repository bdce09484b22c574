namespace PelriNo.Sys.Common
{
    /// <summary>
    /// Old and new value of one audited field.
    /// </summary>
    public interface IAuditDetail
    {
    }
}
