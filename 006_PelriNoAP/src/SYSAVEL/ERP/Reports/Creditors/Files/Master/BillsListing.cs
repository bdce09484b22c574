using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.XtraReports.UI;
using PelriNo.AP.Filters;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Bills Listing": a report of Bills rows (PelriNo.BO.AP.Bills).
    /// Its own model: the filter parameters of a BillListingReportFilter.
    /// </summary>
    public class BillsListing : XtraReport, IReportModel
    {
        private readonly BillListingReportFilter _Filter = new BillListingReportFilter(null);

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
