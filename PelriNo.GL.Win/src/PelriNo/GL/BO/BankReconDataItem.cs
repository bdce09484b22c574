/*
 * Wraps one BankReconciliation entry, in the same session, for display. Every shown value reads
 * through to that entry, and only Cleared is held by the wrapper itself.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using PelriNo.BO.GL;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// One bank account entry as the bank reconciliation lists it; Cleared marks it as matched
    /// with the bank statement.
    /// </summary>
    [NonPersistent]
    public class BankReconDataItem : XPBaseObject
    {
        public BankReconDataItem(Session session) : base(session) { }

        /// <summary>
        /// Id copies the entry's Id, so each row's key matches the entry it shows.
        /// </summary>
        public BankReconDataItem(BankReconciliation reconciliation) : base(reconciliation.Session)
        {
            Reconciliation = reconciliation;
            Id = reconciliation.Id;
        }

        [Key, Browsable(false)]
        public Guid Id { get; set; }

        [Browsable(false)]
        public BankReconciliation Reconciliation { get; }

        public DateTime EntryDate => Reconciliation.EntryDate;

        public string DocumentCode => Reconciliation.DocumentCode;

        public string RefNo => Reconciliation.ReferenceNo;

        public string Description => Reconciliation.Description;

        /// <summary>
        /// Debit and Credit show the entry's local-currency amounts.
        /// </summary>
        public decimal Debit => Reconciliation.DebitLocal;

        public decimal Credit => Reconciliation.CreditLocal;

        [Browsable(false)]
        public Guid DocumentId => Reconciliation.DocumentId;

        [Browsable(false)]
        public GLAccount GLAccount => Reconciliation.GLAccount;

        /// <summary>
        /// Cleared starts false on every new wrapper; nothing here reads the entry's ClearDate into
        /// it.
        /// </summary>
        bool fCleared;
        public bool Cleared
        {
            get { return fCleared; }
            set { SetPropertyValue<bool>(nameof(Cleared), ref fCleared, value); }
        }
    }
}
