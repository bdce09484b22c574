/*
 * Non-persistent holder pairing a debtor with a document code, total amount and date.
 */
using System;
using DevExpress.Xpo;

namespace PelriNo.BO.AR {
    [NonPersistent]
    public class ChargedRecords {
        public Debtors Debtor { get; set; }
        public string DocCode { get; set; }
        public decimal TotalAmount { get; set; }
        public DateTime DocDate { get; set; }
    }
}
