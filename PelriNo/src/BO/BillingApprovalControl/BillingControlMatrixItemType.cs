/*
 * Three billing-control permissions, each shown in the XAF UI by its display name; values are
 * implicit, 0 to 2, so reordering members changes stored numbers.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.BillingApprovalControl
{ 
    public enum BillingControlMatrixItemType
    {
        [XafDisplayName("Allow to edit before approve")]
        AllowToEditBeforeApprove,
        [XafDisplayName("Allow to export before approve")]
        AllowToExportBeforeApprove,
        [XafDisplayName("Allow to transfer before approve")]
        AllowToTransferBeforeApprove
    }
}
