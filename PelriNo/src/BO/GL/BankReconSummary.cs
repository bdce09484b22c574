/*
 * Computes bank reconciliation figures for one bank GL account as of a date, running raw SQL
 * through a short-lived XPO session. RefreshSummaryFigure loads the statement balance, the sums of
 * uncleared debit and credit entries, and the ledger balance. Until it runs, the properties hold
 * zero. Each sum uses base-currency columns when the account's currency is the local currency and
 * foreign-currency columns otherwise. Difference combines the four figures into the unreconciled
 * gap.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;

namespace PelriNo.BO.GL
{
    public class BankReconSummary
    {
        private const string sqlDateFormat = "yyyy-MM-dd";
        private DateTime _asOfDate;
        private GLAccount _glaccount;
        private string _accountCode;
        private bool _bankReconOBOnly = false;

        public BankReconSummary(GLAccount glaccount, DateTime asOfDate)
        {
            _asOfDate = asOfDate;
            _glaccount = glaccount;
        }

        /// <summary>
        /// An account code given here is resolved to a GLAccount inside each refresh.
        /// </summary>
        public BankReconSummary(string accCode, DateTime asOfDate)
        {
            _accountCode = accCode;
            _asOfDate = asOfDate;
        }

        /// <summary>
        /// Needs either a GLAccount from the constructor or a code that matches one, since
        /// _glaccount.Id is read unconditionally. A code, when present, is looked up again on every
        /// call and replaces any stored account.
        /// </summary>
        public void RefreshSummaryFigure()
        {
            using (Session session = new Session())
            {
                if (!String.IsNullOrEmpty(_accountCode))
                {
                    _glaccount = session.FindObject<GLAccount>(new BinaryOperator("GLAccountCode", _accountCode));
                }
                string sql;
                object scalarReturn;

                sql = string.Format("Select StatementBalance from BankStatementBalances where GLAccountId = '{0}' and AsOfDate = '{1}'", _glaccount.Id, _asOfDate.ToString(sqlDateFormat));
                scalarReturn = session.ExecuteScalar(sql);
                // No row for that exact date, or a non-decimal result, gives a statement balance
                // of zero.
                if (scalarReturn != null && scalarReturn is decimal) StatementBalance = (decimal)scalarReturn;
                else StatementBalance = decimal.Zero;

                Currencies curr = Currencies.GetLocalCurrency(session);

                // Uncleared items: debits count as undeposited and credits as unpresented.
                // Cancelled entries, post-dated cheques and journal-typed entries are excluded,
                // while the LEFT JOIN with IsNull keeps rows that have no journal.
                sql = string.Format("SELECT CASE WHEN GL.CurrencyId = {1} THEN SUM(ISNULL(BR.Debit,0)) ELSE Sum(ISNULL(BR.DebitForeign,0)) END as Undeposited, CASE WHEN GL.CurrencyId = {1} THEN SUM(ISNULL(BR.Credit,0)) ELSE Sum(ISNULL(BR.CreditForeign,0)) END as Unpresented FROM BankReconciliation BR JOIN GLAccounts GL On GL.Id = BR.GLAccountId LEFT JOIN Journals JV ON JV.Id = BR.DocumentId WHERE IsNull(BR.IsCancelled,0) = 0 AND IsNull(BR.IsPostDatedCheque,0) = 0 AND ISNULL(BR.TransactionTypeId,0) != 9 AND BR.GLAccountId = '{0}' AND IsNull(JV.JournalEntryType, 0) = 0 /*((GL.CurrencyId = BR.CurrencyId AND GL.IsRevaluation = 1) OR ISNULL(GL.IsRevaluation, 0) != 1)*/", _glaccount.Id, curr.Id);
                // Dates in or before year 1800, such as DateTime.MinValue, skip the date filter
                // and count every uncleared row. Otherwise a row counts only if it was entered by
                // the date and not cleared by then.
                if (_asOfDate.Year > 1800) sql += string.Format(" And (ClearDate IS NULL Or ClearDate > '{0}') And EntryDate <= '{0}'", _asOfDate.ToString(sqlDateFormat));
                // Restricts the sums to opening-balance rows when BankReconOBOnly is set, so set
                // that flag before refreshing.
                if (_bankReconOBOnly) sql += " And BR.OpeningPos > 0";
                sql += " GROUP BY GL.CurrencyId";

                decimal unDeposited = decimal.Zero, unPresented = decimal.Zero;

                SelectedData sdata = session.ExecuteQuery(sql);
                if (sdata.ResultSet.Length > 0 && sdata.ResultSet[0].Rows.Length > 0)
                {
                    SelectStatementResultRow resultRow = sdata.ResultSet[0].Rows[0];
                    // A value that fails to parse, such as a database null, leaves the figure at
                    // zero.
                    decimal.TryParse(resultRow.Values[0].ToString(), out unDeposited);
                    decimal.TryParse(resultRow.Values[1].ToString(), out unPresented);
                }
                UndepositedFund = unDeposited;
                UnpresentedFund = unPresented;

                sql = string.Format("select CASE WHEN GL.CurrencyId = {1} THEN sum(IsNull(GT.Debit,0)) - sum(IsNull(GT.Credit,0)) ELSE sum(IsNull(GT.DebitForeign,0)) - sum(IsNull(GT.CreditForeign,0)) END as balance from GLTransactions GT JOIN GLAccounts GL On GL.Id = GT.GLAccountId LEFT JOIN Journals JV ON JV.Id = GT.DocumentId where GT.GLAccountId = '{0}' and IsNull(GT.IsCancelled,0) = 0 and IsNull(GT.IsPostDatedCheque,0) = 0 AND IsNull(JV.JournalEntryType, 0) = 0 /*((GL.CurrencyId = GT.CurrencyId AND GL.IsRevaluation = 1) OR ISNULL(GL.IsRevaluation, 0) != 1)*/", _glaccount.Id, curr.Id);
                // Bounced cheques are dated by PostingDate and all other entries by
                // TransactionDate.
                if (_asOfDate.Year > 1800) sql += string.Format(" AND ((TransactionDate <= '{0}' AND IsNull(IsBouncedCheque,0) = 0) OR (PostingDate <= '{0}' AND IsNull(IsBouncedCheque,0) = 1))", _asOfDate.ToString(sqlDateFormat));
                sql += " GROUP BY GL.CurrencyId";

                scalarReturn = session.ExecuteScalar(sql);
                // When no transactions match, no row comes back and the balance becomes zero.
                if (scalarReturn is decimal) AccountBalance = (decimal)scalarReturn;
                else AccountBalance = decimal.Zero;
            }
        }

        public GLAccount BankAccount
        {
            get { return _glaccount; }
        }

        public bool BankReconOBOnly
        {
            get { return _bankReconOBOnly; }
            set { _bankReconOBOnly = value; }
        }

        public decimal StatementBalance { get; private set; }

        public decimal UndepositedFund { get; private set; }

        public decimal UnpresentedFund { get; private set; }

        public decimal AccountBalance { get; private set; }

        /// <summary>
        /// Worked example: a statement of 1,000 plus undeposited 200, less unpresented 150, less a
        /// ledger balance of 1,050 gives 0.
        /// </summary>
        public decimal Difference
        {
            get
            {
                return StatementBalance + UndepositedFund - UnpresentedFund - AccountBalance;
            }
        }
    }
}
