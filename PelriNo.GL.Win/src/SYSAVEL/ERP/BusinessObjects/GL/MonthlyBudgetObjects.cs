/*
 * Loads a year's monthly budgets that have no project, cost centre or department into a DataTable
 * built from the chart of accounts, and exposes it through Source for binding. RefreshData adds
 * one decimal column per Month name. SaveRecord walks the bound rows and, for each account and
 * month, deletes, creates or updates MonthlyBudget records in one unit of work. Set BudgetYear
 * before either call.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.GL.BusinessObjects;
using SYSAVEL.ERP.Sys.Plugin.Common;

namespace SYSAVEL.ERP.BusinessObjects.GL
{
    /// <summary>
    /// The monthly budgets of a year (of no project, cost centre or department) as rows of the
    /// chart of accounts, one column a month (empty: no budget); saving writes them back.
    /// </summary>
    public class MonthlyBudgetObjects
    {
        public enum Month
        {
            /// <summary>
            /// Values 1 to 12 match BudgetMonth, and the names double as the table's column names.
            /// </summary>
            Jan = 1, Feb, Mar, Apr, May, Jun, Jul, Aug, Sept, Oct, Nov, Dec
        }

        public object Owner { get; set; }

        public FeaturesFilter FeaturesFilter { get; } = new FeaturesFilter();

        public int BudgetYear { get; set; }

        public BindingSource Source { get; } = new BindingSource();

        private IQueryable<MonthlyBudget> Budgets(Session session)
        {
            int year = BudgetYear;
            return new XPQuery<MonthlyBudget>(session).Where(o => o.BudgetYear == year && o.Project == null && o.CostCentre == null && o.Department == null);
        }

        public void RefreshData()
        {
            using (var session = new Session())
            {
                // The table must carry the Id (Guid) and GLAccountCode columns that later steps
                // read.
                var table = ChartOfAccountObjects.CreateTable(session, "MonthlyBudgets");
                foreach (var month in Enum.GetNames(typeof(Month)))
                    table.Columns.Add(month, typeof(decimal));
                var budgets = Budgets(session).ToList();
                // Matching is done in memory. If two budgets share an account and month, the last
                // one read wins.
                foreach (DataRow row in table.Rows)
                    foreach (var budget in budgets.Where(o => o.GLAccount != null && o.GLAccount.Id == (Guid)row["Id"]))
                        row[((Month)budget.BudgetMonth).ToString()] = budget.BudgetValue;
                Source.DataSource = table;
            }
        }

        public void SaveRecord()
        {
            using (var uow = new UnitOfWork())
            {
                var budgets = Budgets(uow).ToList();
                foreach (DataRowView view in Source)
                {
                    var row = view.Row;
                    // Rows without an account code are left untouched.
                    if (string.IsNullOrEmpty(row["GLAccountCode"] as string))
                        continue;
                    Guid accountId = (Guid)row["Id"];
                    foreach (Month month in Enum.GetValues(typeof(Month)))
                    {
                        // Only the first record found for an account and month is updated or
                        // deleted.
                        var budget = budgets.FirstOrDefault(o => o.GLAccount.Id == accountId && o.BudgetMonth == (int)month);
                        // An emptied cell deletes the stored budget, while a typed 0 keeps a
                        // record of 0.
                        if (row[month.ToString()] == DBNull.Value)
                        {
                            budget?.Delete();
                            continue;
                        }
                        if (budget == null)
                            budget = new MonthlyBudget(uow) { GLAccount = uow.GetObjectByKey<GLAccount>(accountId), BudgetYear = BudgetYear, BudgetMonth = (int)month };
                        // Example: 1500 in the Mar column writes BudgetValue 1500 with BudgetMonth
                        // 3.
                        budget.BudgetValue = Convert.ToDecimal(row[month.ToString()]);
                    }
                }
                // Nothing is written to the database before this commit.
                uow.CommitChanges();
            }
        }
    }
}
