using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a purchase posting.
    /// </summary>
    [NonPersistent]
    public class PurchaseJournalResults : JournalResult
    {
        public PurchaseJournalResults(Session session) : base(session) { }
    }
}
