/*
 * Holds three credit-control pieces: actions numbered 0 to 3, matrix item kinds numbered 0 to 4,
 * and short string codes for document types with an "All" entry.
 */
namespace PelriNo.BO.Others
{
    public enum CreditControlAction
    {
        [DevExpress.Xpo.DisplayName("No Block")] NoBlock = 0,
        Block = 1,
        [DevExpress.Xpo.DisplayName("Need Password")] NeedPassword = 2,

        [DevExpress.Xpo.DisplayName("NonApplicable")] NonApplicable = 3

    }

    public enum CreditControlMatrixItemType
    {
        /// <summary>
        /// EnableControl has an empty caption, so it shows as blank text wherever the caption is
        /// used.
        /// </summary>
        [DevExpress.Xpo.DisplayName("")] EnableControl = 0,
        [DevExpress.Xpo.DisplayName("Exceed Credit Limit")] ExceedCreditLimit = 1,
        /// <summary>
        /// Uses XafDisplayName instead of the XPO DisplayName of its neighbours, and the caption
        /// says Terms while the member name says Overdue.
        /// </summary>
        [DevExpress.ExpressApp.DC.XafDisplayName("Exceed Terms Limit")] ExceedOverdueLimit = 2,
        Suspended = 3,
        [DevExpress.Xpo.DisplayName("Suspend Reason")] SuspendReason = 4,
    }

    public static class CreditControlTypes
    {
        public const string ALL = "All";
        public const string QT = "QT";
        public const string SO = "SO";
        public const string DO = "DO";
        public const string SINV = "SINV";
        public const string CS = "CS";
        public const string DN = "DN";
        public const string PO = "PO";
        public const string GRN = "GRN";
        public const string PINV = "PINV";
        public const string CP = "CP";
        public const string ARDN = "ARDN";
        public const string INV = "INV";
    }
}
