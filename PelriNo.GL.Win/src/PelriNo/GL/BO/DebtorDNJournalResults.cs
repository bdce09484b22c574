using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a customer debit note posting.
    /// </summary>
    [NonPersistent]
    public class DebtorDNJournalResults : JournalResult
    {
        public DebtorDNJournalResults(Session session) : base(session) { }
    }
}
