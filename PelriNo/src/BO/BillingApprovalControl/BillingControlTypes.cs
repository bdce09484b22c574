/*
 * String codes for the document types that billing approval control covers: six sales-side codes,
 * then six purchase-side codes. Because they are const, their values are compiled into every
 * assembly that references them.
 */
namespace PelriNo.BO.BillingApprovalControl
{

    public static class BillingControlTypes
    {
        public const string QT = "QT";
        public const string SO = "SO";
        public const string DO = "DO";
        public const string SINV = "SINV";
        public const string SDN = "SDN";
        public const string SCN = "SCN";

        public const string PR = "PR";
        public const string PO = "PO";
        public const string GRN = "GRN";
        public const string PINV = "PINV";
        public const string PDN = "PDN";
        public const string PCN = "PCN";
    }
}
