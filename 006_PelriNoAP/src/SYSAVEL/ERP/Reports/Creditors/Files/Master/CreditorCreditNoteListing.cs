using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.XtraReports.UI;
using PelriNo.AP.Filters;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Credit Notes Listing": a report of APCN rows (PelriNo.BO.AP.APCN).
    /// Its own model: the filter parameters of a APCNListingReportFilter.
    /// </summary>
    public class CreditorCreditNoteListing : XtraReport, IReportModel
    {
        private readonly APCNListingReportFilter _Filter = new APCNListingReportFilter(null);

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
