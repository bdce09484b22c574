using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a customer credit note posting.
    /// </summary>
    [NonPersistent]
    public class DebtorCNJournalResults : JournalResult
    {
        public DebtorCNJournalResults(Session session) : base(session) { }
    }
}
