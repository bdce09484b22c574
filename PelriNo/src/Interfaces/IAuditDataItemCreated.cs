/*
 * Callback contract receiving AuditDataItemCreatedEventArgs through OnAuditDataItemCreated.
 */
namespace PelriNo.Interfaces
{
    public interface IAuditDataItemCreated
    {
        void OnAuditDataItemCreated(AuditDataItemCreatedEventArgs e);

    }
}
