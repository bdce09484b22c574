/*
 * Keeps a bank account's opening reconciliation entries in a DataTable behind a BindingSource for
 * grid editing. RefreshData reloads the table from the database, and NewRecord adds a row in
 * memory. SaveRecord writes every grid row back in one unit of work and then reloads.
 * CurrentRowState is only a flag for the caller: Added after NewRecord, Unchanged after each
 * reload. BankAccountId must be set before any load or save.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using SYSAVEL.ERP.Sys.Plugin.Interfaces;

namespace PelriNo.GL.BusinessObjects
{
    /// <summary>
    /// The opening entries of a bank account's reconciliation, in their order; saving writes the
    /// rows back (new, changed, and removed ones) and numbers them in that order.
    /// </summary>
    public class BankReconciliationOpeningBalanceObjects
    {
        public Guid BankAccountId { get; set; }

        public DataSourceState CurrentRowState { get; set; }

        public BindingSource Source { get; } = new BindingSource();

        public int Count => Source.Count;

        public int Position
        {
            get { return Source.Position; }
            set { Source.Position = value; }
        }

        private IQueryable<BankReconciliationOB> Entries(Session session)
        {
            // The account id is copied into a local, so the query filters on its value at the time
            // of the call.
            Guid accountId = BankAccountId;
            return new XPQuery<BankReconciliationOB>(session).Where(o => o.GLAccount.Id == accountId);
        }

        public void RefreshData()
        {
            var table = new DataTable("BankReconciliation");
            table.Columns.Add("Id", typeof(Guid));
            table.Columns.Add("OpeningPos", typeof(int));
            table.Columns.Add("EntryDate", typeof(DateTime));
            table.Columns.Add("DocumentCode", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("ReferenceNo", typeof(string));
            table.Columns.Add("Debit", typeof(decimal));
            table.Columns.Add("Credit", typeof(decimal));
            table.Columns.Add("colCleared", typeof(bool));
            // The loading session is disposed once the rows are copied, so the table holds plain
            // values, not live objects. Zero amounts become DBNull so the grid shows an empty
            // cell; SaveRecord turns DBNull back into 0.
            using (var session = new Session())
                foreach (var entry in Entries(session).OrderBy(o => o.OpeningPos).ToList())
                    table.Rows.Add(entry.Id, entry.OpeningPos, entry.EntryDate, entry.DocumentCode, entry.Description, entry.ReferenceNo,
                        entry.DebitLocal == 0 ? (object)DBNull.Value : entry.DebitLocal, entry.CreditLocal == 0 ? (object)DBNull.Value : entry.CreditLocal, entry.Cleared);
            Source.DataSource = table;
            CurrentRowState = DataSourceState.Unchanged;
        }

        public object NewRecord()
        {
            var row = Source.AddNew();
            CurrentRowState = DataSourceState.Added;
            return row;
        }

        /// <summary>
        /// Cancelling drops every unsaved edit, not just the current row, because it reloads from
        /// the database.
        /// </summary>
        public void CancelRecord()
        {
            RefreshData();
        }

        public void SaveRecord()
        {
            // EndEdit commits the row being edited, so it is part of the loop below.
            Source.EndEdit();
            using (var uow = new UnitOfWork())
            {
                var entries = Entries(uow).ToList();
                var account = uow.GetObjectByKey<GLAccount>(BankAccountId);
                var kept = new System.Collections.Generic.List<BankReconciliationOB>();
                int position = 0;
                foreach (DataRowView view in Source)
                {
                    var row = view.Row;
                    // A row added in the grid has a DBNull Id and gets a new entry bound to the
                    // account. A Guid not found among the account's entries also gets a new entry.
                    var entry = row["Id"] is Guid id ? entries.FirstOrDefault(o => o.Id == id) : null;
                    if (entry == null)
                        entry = new BankReconciliationOB(uow) { GLAccount = account };
                    // Positions are renumbered 1, 2, 3 in grid order, so gaps left by removed rows
                    // close up.
                    entry.OpeningPos = ++position;
                    // A row without EntryDate makes this cast throw, and the unit of work is then
                    // disposed without committing.
                    entry.EntryDate = (DateTime)row["EntryDate"];
                    entry.DocumentCode = row["DocumentCode"] as string;
                    entry.Description = row["Description"] as string;
                    entry.ReferenceNo = row["ReferenceNo"] as string;
                    entry.DebitLocal = row["Debit"] is decimal debit ? debit : 0m;
                    entry.CreditLocal = row["Credit"] is decimal credit ? credit : 0m;
                    entry.AssignDocumentIdForImport();
                    kept.Add(entry);
                }
                // Entries of the account that no grid row kept are deleted, so removing a row in
                // the grid and saving deletes its entry.
                foreach (var removed in entries.Except(kept).ToList())
                    removed.Delete();
                uow.CommitChanges();
            }
            // Reloading gives new entries their stored Ids and sets the row state back to
            // Unchanged.
            RefreshData();
        }
    }
}
