using DevExpress.Xpo;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// A line of the journal of an invoice posting.
    /// </summary>
    [NonPersistent]
    public class InvoiceJournalResults : JournalResult
    {
        public InvoiceJournalResults(Session session) : base(session) { }
    }
}
