/*
 * Defines one outstanding receivable line in memory, keyed by the document it pays for, and
 * carrying amounts, currency, GL account and settlement figures.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// Not stored in the database; PayForId is the key, so two rows for the same document cannot be
    /// told apart.
    /// </summary>
    [NonPersistent]
    public class AROutstandingObject: PersistentBase
    {
        public AROutstandingObject(Session session) : base(session) { }

        public string PayForType { get; set; }
        [Key]
        public Guid PayForId { get; set; }
        public string PayForCode { get; set; }
        public string ReferenceNo { get; set; }
        public DateTime PayForDate { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public decimal Amount { get; set; }
        public Guid GLAccountId { get; set; }
        public string GLAccountCode { get; set; }
        public Guid ARTranId { get; set; }
        public string ARCode { get; set; }
        public decimal SettledPayment { get; set; }
        public decimal SettledPaymentLocal { get; set; }
        public decimal Payment { get; set; }
        public DateTime ForexPostingDate { get; set; }
        /// <summary>
        /// Balance in document currency, e.g. Amount 1000, SettledPayment 300, Payment 200 gives
        /// 500; SettledPaymentLocal is not part of it.
        /// </summary>
        public decimal OutStanding
        {
            get { return Amount - SettledPayment - Payment; }
        }

        /// <summary>
        /// Always true, whatever the amounts.
        /// </summary>
        public bool Matched
        {
            get { return true; }
        }
    }
}
