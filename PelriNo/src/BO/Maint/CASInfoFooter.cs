/*
 * Lists document types as bit flags with display captions, so one stored value can mark any set of
 * those types at once.
 */
using DevExpress.ExpressApp.DC;
using System;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Each member below is a distinct power of two, so types combine with bitwise OR; for example
    /// JV | PV is 1 | 4 = 5, and 5 &amp; RV is 0.
    /// </summary>
    [Flags]
    public enum CASInfoFooter
    {
        /// <summary>
        /// All has no bits set, so a test such as (value &amp; All) == All or value.HasFlag(All)
        /// holds for every value.
        /// </summary>
        All = 0,
        [XafDisplayName("Journal Entries")] JV = 1,
        [XafDisplayName("Receipt Vouchers")] RV = 2,
        [XafDisplayName("Payment Vouchers")] PV = 4,
        [XafDisplayName("Invoice")] INV = 8,
        [XafDisplayName("Receive Payment")] OR = 16,
        [XafDisplayName("Customer Credit Note")] CCN = 32,
        [XafDisplayName("Customer Debit Note")] CDN = 64,
        [XafDisplayName("Bills")] BIL = 128,
        [XafDisplayName("Pay Bills")] PB = 256,
        [XafDisplayName("Supplier Credit Note")] SCN = 512,
        [XafDisplayName("Supplier Debit Note")] SDN = 1024,
        [XafDisplayName("Quotation")] QT = 2048,
        [XafDisplayName("Sales Order")] SO = 4096,
        [XafDisplayName("Delivery Order")] DO = 8192,
        [XafDisplayName("Sales Invoice")] SINV = 16384,
        [XafDisplayName("Cash Sales")] CS = 32768,
        [XafDisplayName("Sales Debit Notes")] SSCN = 65536,
        [XafDisplayName("Sales Credit Notes")] SSDN = 131072,
        [XafDisplayName("Purchase Requisition")] PR = 262144,
        [XafDisplayName("Purchase Order")] PO = 524288,
        [XafDisplayName("Goods Received Notes")] GRN = 1048576,
        [XafDisplayName("Purchase Invoice")] PINV = 2097152,
        [XafDisplayName("Cash Purchase")] CP = 4194304,
        [XafDisplayName("Purchase Debit Notes")] PDN = 8388608,
        [XafDisplayName("Purchase Return")] PRN = 16777216,
    }
}
