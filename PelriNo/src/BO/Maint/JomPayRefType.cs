/*
 * Three reference choices with captions, implicitly numbered 0, 1 and 2 in declaration order.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
    public enum JomPayRefType
    {
        [XafDisplayName("Manually Defined")] ManuallyDefined,
        [XafDisplayName("From Customer Maint.")] FromCustomerMaintenance,
        [XafDisplayName("From Transaction")] FromTransaction
    }
}
