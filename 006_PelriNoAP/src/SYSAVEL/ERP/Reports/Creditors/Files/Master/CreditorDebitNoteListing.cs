using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.XtraReports.UI;
using PelriNo.AP.Filters;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Debit Notes Listing": a report of APDN rows (PelriNo.BO.AP.APDN).
    /// Its own model: the filter parameters of a APDNListingReportFilter.
    /// </summary>
    public class CreditorDebitNoteListing : XtraReport, IReportModel
    {
        private readonly APDNListingReportFilter _Filter = new APDNListingReportFilter(null);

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
