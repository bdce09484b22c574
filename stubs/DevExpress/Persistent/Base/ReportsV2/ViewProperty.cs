// Stand-in for the vendor's report data (DevExpress.Persistent.Base.ReportsV2): the columns a
// report data source shows.
using System.Collections.ObjectModel;

namespace DevExpress.Persistent.Base.ReportsV2
{
    public class ViewProperty
    {
        public string DisplayName { get; set; }
    }

    public class ViewPropertiesCollection : Collection<ViewProperty> { }
}
