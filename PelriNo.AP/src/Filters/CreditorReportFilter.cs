using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using PelriNo.BO.AP;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Base of the supplier report filters: selects the rows of the suppliers whose codes lie from
    /// SupplierFrom to SupplierTo; an empty end leaves that side open.
    /// </summary>
    [DomainComponent]
    public abstract class CreditorReportFilter
    {
        protected CreditorReportFilter(IObjectSpaceProvider objectSpaceProvider)
        {
        }

        public Creditors SupplierFrom { get; set; }

        public Creditors SupplierTo { get; set; }

        /// <summary>
        /// The member of the report's rows that holds the supplier code.
        /// </summary>
        protected virtual string SupplierCodeMember
        {
            get { return "CompanyCode"; }
        }

        public virtual CriteriaOperator GetCriteria()
        {
            return CriteriaOperator.And(
                SupplierFrom == null ? null : new BinaryOperator(SupplierCodeMember, SupplierFrom.CompanyCode, BinaryOperatorType.GreaterOrEqual),
                SupplierTo == null ? null : new BinaryOperator(SupplierCodeMember, SupplierTo.CompanyCode, BinaryOperatorType.LessOrEqual));
        }
    }
}
