namespace PelriNo.BO.GL
{
    /// <summary>
    /// An outstanding document line: the document, the line, the line's outstanding amount and
    /// the document's outstanding amount.
    /// </summary>
    public class ac<TDoc, TItem, TItemOutstanding, TOutstanding>
    {
        public ac(TDoc doc, TItem item, TItemOutstanding itemOutstanding, TOutstanding outstanding)
        {
            Doc = doc;
            Item = item;
            ItemOutstanding = itemOutstanding;
            Outstanding = outstanding;
        }

        public TDoc Doc { get; private set; }

        public TItem Item { get; private set; }

        public TItemOutstanding ItemOutstanding { get; private set; }

        public TOutstanding Outstanding { get; private set; }
    }
}
