using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.XtraReports.UI;
using PelriNo.AP.Filters;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Pay Bills Listing": a report of Payment rows (PelriNo.BO.GL.Payment).
    /// Its own model: the filter parameters of a PayBillListingReportFilter.
    /// </summary>
    public class PayBillsListing : XtraReport, IReportModel
    {
        private readonly PayBillListingReportFilter _Filter = new PayBillListingReportFilter(null);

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
