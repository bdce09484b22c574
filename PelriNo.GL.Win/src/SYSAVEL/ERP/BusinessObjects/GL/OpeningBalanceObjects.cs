/*
 * Loads each GL account's opening balance that has no project, cost centre or department into a
 * DataTable built from the chart of accounts, and exposes it through Source. RefreshData also sets
 * OpeningBalanceDate from the stored balances, falling back to the cutoff date. SaveRecord writes
 * that date to every saved balance, fills a missing rate or foreign amount from defaults, and
 * deletes balances whose four amounts are all zero, in one unit of work.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.GL.BusinessObjects;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Common;

namespace SYSAVEL.ERP.BusinessObjects.GL
{
    /// <summary>
    /// The GL opening balances (of no project, cost centre or department) as rows of the chart of
    /// accounts, with their rate and foreign and local debit and credit; saving writes them back,
    /// dropping the accounts left at zero.
    /// </summary>
    public class OpeningBalanceObjects
    {
        public object Owner { get; set; }

        public FeaturesFilter FeaturesFilter { get; } = new FeaturesFilter();

        public DateTime OpeningBalanceDate { get; set; }

        public BindingSource Source { get; } = new BindingSource();

        private static IQueryable<GLOpeningBalance> Balances(Session session)
        {
            return new XPQuery<GLOpeningBalance>(session).Where(o => o.Project == null && o.CostCentre == null && o.Department == null);
        }

        public void RefreshData()
        {
            using (var session = new Session())
            {
                var table = ChartOfAccountObjects.CreateTable(session, "GLOpeningBalances");
                foreach (var column in new[] { "CurrencyRate", "DebitForeign", "CreditForeign", "Debit", "Credit" })
                    table.Columns.Add(column, typeof(decimal));
                var balances = Balances(session).ToList();
                // Only the first stored balance's date is read, and SaveRecord later writes it to
                // all balances.
                OpeningBalanceDate = balances.Select(o => o.OpeningBalanceDate).FirstOrDefault();
                // MinValue is FirstOrDefault's result when no balance exists, so the cutoff date
                // is used instead.
                if (OpeningBalanceDate == DateTime.MinValue)
                    OpeningBalanceDate = GlobalData.AccountDate.GetCutoffDate();
                foreach (DataRow row in table.Rows)
                {
                    // Accounts without a stored balance keep DBNull cells, which SaveRecord reads
                    // as 0.
                    var balance = balances.FirstOrDefault(o => o.GLAccount != null && o.GLAccount.Id == (Guid)row["Id"]);
                    if (balance == null)
                        continue;
                    row["CurrencyRate"] = balance.CurrencyRate;
                    row["DebitForeign"] = balance.DebitForeign;
                    row["CreditForeign"] = balance.CreditForeign;
                    row["Debit"] = balance.DebitLocal;
                    row["Credit"] = balance.CreditLocal;
                }
                Source.DataSource = table;
            }
        }

        public void SaveRecord()
        {
            using (var uow = new UnitOfWork())
            {
                foreach (DataRowView view in Source)
                {
                    var row = view.Row;
                    if (string.IsNullOrEmpty(row["GLAccountCode"] as string))
                        continue;
                    Guid accountId = (Guid)row["Id"];
                    // Any cell that is not a decimal, DBNull included, counts as 0.
                    decimal Amount(string column) => row[column] is decimal value ? value : 0m;
                    // Only the first balance matching the account is used.
                    var balance = Balances(uow).FirstOrDefault(o => o.GLAccount.Id == accountId);
                    // A row whose four amounts are all zero deletes its balance; a rate alone does
                    // not keep it.
                    if (Amount("Debit") == 0 && Amount("Credit") == 0 && Amount("DebitForeign") == 0 && Amount("CreditForeign") == 0)
                    {
                        balance?.Delete();
                        continue;
                    }
                    if (balance == null)
                        balance = new GLOpeningBalance(uow) { GLAccount = uow.GetObjectByKey<GLAccount>(accountId) };
                    // Every saved balance gets the same date, whatever date it held before.
                    balance.OpeningBalanceDate = OpeningBalanceDate;
                    // A zero or empty rate is stored as 1.
                    balance.CurrencyRate = Amount("CurrencyRate") == 0 ? 1 : Amount("CurrencyRate");
                    // Example: Debit 500 with DebitForeign empty saves DebitForeign 500, so a
                    // missing foreign amount copies the local one.
                    balance.DebitForeign = Amount("DebitForeign") == 0 ? Amount("Debit") : Amount("DebitForeign");
                    balance.CreditForeign = Amount("CreditForeign") == 0 ? Amount("Credit") : Amount("CreditForeign");
                    // Local amounts are saved as typed, so DebitForeign 100 with Debit 0 keeps
                    // local 0.
                    balance.DebitLocal = Amount("Debit");
                    balance.CreditLocal = Amount("Credit");
                }
                // Nothing is written to the database before this commit.
                uow.CommitChanges();
            }
        }
    }
}
