using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Base of the listing filters: one field filter for each field path given, and the rows that
    /// pass all of them.
    /// </summary>
    [DomainComponent]
    public abstract class ListingReportFilter
    {
        protected ListingReportFilter(IObjectSpaceProvider objectSpaceProvider, params string[] fieldNames)
        {
            foreach (string fieldName in fieldNames)
                Filters.Add(new FieldRangeFilter(fieldName));
        }

        public FieldRangeFilterCollection Filters { get; } = new FieldRangeFilterCollection();

        public virtual CriteriaOperator GetCriteria()
        {
            return CriteriaOperator.And(Filters.Select(o => o.GetCriteria()).ToArray());
        }
    }
}
