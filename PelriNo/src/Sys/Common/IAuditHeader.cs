namespace PelriNo.Sys.Common
{
    /// <summary>
    /// One audited event on a document, with its field-level details.
    /// </summary>
    public interface IAuditHeader
    {
    }
}
