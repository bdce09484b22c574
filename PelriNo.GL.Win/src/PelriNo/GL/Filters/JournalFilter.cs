using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;

namespace PelriNo.GL.Filters
{
    /// <summary>
    /// Filter of a posting's journal report; each kind of document has its own (named
    /// kind + "JournalFilter").
    /// </summary>
    [DomainComponent]
    public class JournalFilter
    {
        public JournalFilter(IObjectSpaceProvider objectSpaceProvider)
        {
            ObjectSpaceProvider = objectSpaceProvider;
        }

        public IObjectSpaceProvider ObjectSpaceProvider { get; }
    }
}
