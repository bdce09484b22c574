using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a supplier credit note posting.
    /// </summary>
    [NonPersistent]
    public class CreditorCNJournalResults : JournalResult
    {
        public CreditorCNJournalResults(Session session) : base(session) { }
    }
}
