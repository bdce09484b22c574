/*
 * Holds one general ledger line of the audit file. GAFInquiry fills every member but EntityName,
 * with amounts in local currency and RunningBalance as the debit-minus-credit total accumulated
 * within one database.
 */
using System;

namespace PelriNo.GST
{
    /// <summary>
    /// One general ledger line of the GST audit file.
    /// </summary>
    public class GeneralLedgerLedgerEntry
    {
        public DateTime TransactionDate { get; set; }
        public string AccountID { get; set; }
        public string AccountName { get; set; }
        public string TransactionDescription { get; set; }
        public string EntityName { get; set; }
        public string TransactionID { get; set; }
        public string SourceDocumentID { get; set; }
        public string SourceType { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal RunningBalance { get; set; }
    }
}
