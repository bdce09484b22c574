/*
 * A non-persistent screen object for reconciling one GL account. Inquiry rebuilds an in-memory
 * list of BankReconDataItem rows from the BankReconciliation entries. ApplyClearDates writes
 * StatementDate into ClearDate for each ticked row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;

namespace PelriNo.GL.BO
{
    /// <summary>
    /// Bank reconciliation of a bank account as at a statement date: Inquiry lists the entries up
    /// to that date not cleared before it; ApplyClearDates clears the ticked ones on that date.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("GL")]
    [NonPersistent]
    public class BankRecon : XPBaseObject
    {
        public BankRecon(Session session) : base(session) { }

        int fId;
        [Key, Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        GLAccount fGLAccount;
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue<GLAccount>(nameof(GLAccount), ref fGLAccount, value); }
        }

        /// <summary>
        /// Defaults to today. ImmediatePostData sends a change to the object at once, so listeners
        /// on StatementDate see it without waiting for the editor to lose focus.
        /// </summary>
        DateTime fStatementDate = DateTime.Today;
        [ImmediatePostData]
        public DateTime StatementDate
        {
            get { return fStatementDate; }
            set { SetPropertyValue<DateTime>(nameof(StatementDate), ref fStatementDate, value); }
        }

        /// <summary>
        /// Filled only by Inquiry, which clears the list first, so any ticks made before a new
        /// inquiry are lost.
        /// </summary>
        public List<BankReconDataItem> BankReconciliations { get; } = new List<BankReconDataItem>();

        public void Inquiry()
        {
            BankReconciliations.Clear();
            // With no account the list stays empty, instead of listing every account's entries.
            if (GLAccount == null)
                return;
            // Example, with StatementDate 31 Mar: an entry dated 10 Mar and cleared 5 Apr is
            // listed. An entry cleared on 31 Mar is not listed, and neither is one dated 2 Apr.
            var entries = new XPQuery<BankReconciliation>(Session)
                .Where(o => o.GLAccount.Id == GLAccount.Id && o.EntryDate <= StatementDate && (o.ClearDate == null || o.ClearDate > StatementDate))
                .OrderBy(o => o.EntryDate).ToList();
            BankReconciliations.AddRange(entries.Select(o => new BankReconDataItem(o)));
        }

        public void ApplyClearDates()
        {
            // Unticked rows are left alone, so their existing ClearDate is not reset.
            foreach (var item in BankReconciliations.Where(o => o.Cleared))
                item.Reconciliation.ClearDate = StatementDate;
        }
    }
}
