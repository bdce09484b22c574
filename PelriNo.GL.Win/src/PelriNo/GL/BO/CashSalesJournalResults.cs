using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of a cash sales posting.
    /// </summary>
    [NonPersistent]
    public class CashSalesJournalResults : JournalResult
    {
        public CashSalesJournalResults(Session session) : base(session) { }
    }
}
