using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a consolidated posting.
    /// </summary>
    [NonPersistent]
    public class ConsolidatedJournalResult : JournalResult
    {
        public ConsolidatedJournalResult(Session session) : base(session) { }
    }
}
