using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.XtraReports.UI;
using PelriNo.AP.Filters;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// A listing report that is its own model: the filter parameters of its listing filter, and
    /// the rows they select.
    /// </summary>
    public abstract class ListingReport : XtraReport, IReportModel
    {
        private readonly ListingReportFilter _Filter;

        protected ListingReport(ListingReportFilter filter)
        {
            _Filter = filter;
        }

        public IDictionary<string, IReportFilterParam> FilterParams
        {
            get { return _Filter.FilterParams; }
        }

        public IDictionary<string, IReportFilterParam> OptionParams
        {
            get { return _Filter.OptionParams; }
        }

        public CriteriaOperator GetCriteria()
        {
            return _Filter.GetCriteria();
        }
    }
}
