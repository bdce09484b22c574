/*
 * Aging filter for the by-project summary report, adding no members to CreditorAgingFilter.
 */
using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier aging summary by project.
    /// </summary>
    public class CreditorAgingByProjectSummaryFilter : CreditorAgingFilter
    {
        /// <summary>
        /// Passes the provider unchanged to the base constructor.
        /// </summary>
        public CreditorAgingByProjectSummaryFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
