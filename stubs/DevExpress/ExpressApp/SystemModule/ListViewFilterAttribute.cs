// Stand-in for the vendor's application framework (DevExpress.ExpressApp.SystemModule): a named
// filter (criteria) that a class offers for its list views.
using System;

namespace DevExpress.ExpressApp.SystemModule
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    public class ListViewFilterAttribute : Attribute
    {
        public ListViewFilterAttribute(string id, string criteria) { Id = id; Criteria = criteria; }
        public string Id { get; }
        public string Criteria { get; }
        public int Index { get; set; }
    }
}
