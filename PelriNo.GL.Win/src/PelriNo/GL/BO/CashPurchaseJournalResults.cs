using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a cash purchase posting.
    /// </summary>
    [NonPersistent]
    public class CashPurchaseJournalResults : JournalResult
    {
        public CashPurchaseJournalResults(Session session) : base(session) { }
    }
}
