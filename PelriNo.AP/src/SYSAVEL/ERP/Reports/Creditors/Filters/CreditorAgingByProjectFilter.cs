/*
 * Aging filter for the by-project report; it adds no members to CreditorAgingFilter.
 */
using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier aging by project.
    /// </summary>
    public class CreditorAgingByProjectFilter : CreditorAgingFilter
    {
        /// <summary>
        /// Passes the provider straight to the base constructor.
        /// </summary>
        public CreditorAgingByProjectFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
