using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Base of the listing filters: one field filter for each field path given, and the rows that
    /// pass all of them. The same field filters are its filter parameters as a report model.
    /// </summary>
    [DomainComponent]
    public abstract class ListingReportFilter : IReportModel
    {
        protected ListingReportFilter(IObjectSpaceProvider objectSpaceProvider, params string[] fieldNames)
        {
            foreach (string fieldName in fieldNames)
                Filters.Add(new FieldRangeFilter(fieldName));
        }

        public FieldRangeFilterCollection Filters { get; } = new FieldRangeFilterCollection();

        public IDictionary<string, IReportFilterParam> FilterParams
        {
            get { return Filters.ToDictionary(o => o.FieldName, o => (IReportFilterParam)o); }
        }

        /// <summary>
        /// A listing has no options beyond its field filters.
        /// </summary>
        public IDictionary<string, IReportFilterParam> OptionParams { get; } = new Dictionary<string, IReportFilterParam>();

        public virtual CriteriaOperator GetCriteria()
        {
            return CriteriaOperator.And(Filters.Select(o => o.GetCriteria()).ToArray());
        }
    }
}
