using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;

namespace PelriNo.GL.Filters
{
    /// <summary>
    /// Filter of the chart of accounts listing.
    /// </summary>
    [DomainComponent]
    public class ChartOfAccountFilter
    {
        public ChartOfAccountFilter(IObjectSpaceProvider objectSpaceProvider)
        {
            ObjectSpaceProvider = objectSpaceProvider;
        }

        public IObjectSpaceProvider ObjectSpaceProvider { get; }
    }
}
