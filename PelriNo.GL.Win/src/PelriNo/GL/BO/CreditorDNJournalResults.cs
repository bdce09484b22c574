using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a supplier debit note posting.
    /// </summary>
    [NonPersistent]
    public class CreditorDNJournalResults : JournalResult
    {
        public CreditorDNJournalResults(Session session) : base(session) { }
    }
}
