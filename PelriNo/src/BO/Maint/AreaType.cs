/*
 * Area scope by party; Both is 0, so an unset value means both.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
    public enum AreaType
    {
        [XafDisplayName("Both Customers & Suppliers")]
        Both = 0,

        [XafDisplayName("Customers Only")]
        AR = 1,

        [XafDisplayName("Suppliers Only")]
        AP = 2,
    }
}
