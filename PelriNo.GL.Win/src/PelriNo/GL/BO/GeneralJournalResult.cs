using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a general posting.
    /// </summary>
    [NonPersistent]
    public class GeneralJournalResult : JournalResult
    {
        public GeneralJournalResult(Session session) : base(session) { }
    }
}
