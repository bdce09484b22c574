/*
 * Two transaction fields for a reference, numbered 0 and 1.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
    public enum RefFromTransaction
    {
        [XafDisplayName("Document #")] DocCode,
        [XafDisplayName("Reference #")] RefNo
    }
}
