/*
 * Builds a year's monthly trial balance as rows in memory. Inquiry clears InquiryResult and adds
 * one OPENING row per opening-balance record that has an account. It then adds one row per account
 * and posting month within Year. Last, it appends one YEAR-TO-DATE row per account that sums every
 * row added before it. All rows carry 31 December of Year as their filter date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.Posting;
using PelriNo.Sys;
using SYSAVEL.ERP.Reports.GL.BO;

namespace SYSAVEL.ERP.Reports.GL.Filters
{
    /// <summary>
    /// Monthly trial balance of a year: each GL account's opening balance, its debit and credit of
    /// each month, and the year to date.
    /// </summary>
    [DomainComponent]
    public class MonthlyTrialBalanceFilter
    {
        public int Year { get; set; } = GlobalData.AccountDate.CurrentWorkingDate.Year;

        public List<MonthlyTrialBalanceResult> InquiryResult { get; } = new List<MonthlyTrialBalanceResult>();

        public void Inquiry()
        {
            InquiryResult.Clear();
            // Every row gets the same date whatever its category; Year 2024 gives 2024-12-31.
            var filterDate = new DateTime(Year, 12, 31);
            using (var session = new Session())
            {
                // Opening balances are not filtered by year, and each record becomes its own row,
                // so two records of one account give two OPENING rows.
                foreach (var balance in new XPQuery<GLOpeningBalance>(session).Where(o => o.GLAccount != null).ToList())
                    Add(filterDate, "OPENING", balance.GLAccount, balance.DebitLocal, balance.CreditLocal);
                // ToList loads the year's transactions before GroupBy, so grouping by account and
                // month runs in memory; an account posted in March and May yields two rows.
                foreach (var group in new XPQuery<GLTransaction>(session).Where(o => o.PostingDate.Year == Year && o.GLAccount != null).ToList()
                    .GroupBy(o => new { o.GLAccount, o.PostingDate.Month }))
                {
                    // The invariant culture fixes the category text whatever the user's culture,
                    // e.g. month 3 gives "Mar".
                    string month = CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(group.Key.Month);
                    Add(filterDate, month, group.Key.GLAccount, group.Sum(o => o.DebitLocal), group.Sum(o => o.CreditLocal));
                }
            }
            // The year-to-date row sums the opening row and every month row of an account; opening
            // debit 100 plus March debit 50 gives debit 150.
            foreach (var account in InquiryResult.GroupBy(o => new { o.AccountCode, o.AccountName }).ToList())
                InquiryResult.Add(new MonthlyTrialBalanceResult { filterDate = filterDate, Category = "YEAR-TO-DATE", AccountCode = account.Key.AccountCode,
                    AccountName = account.Key.AccountName, Debit = account.Sum(o => o.Debit), Credit = account.Sum(o => o.Credit) });
        }

        /// <summary>
        /// Copies the account's code and description with the given amounts into a new row.
        /// </summary>
        private void Add(DateTime filterDate, string category, GLAccount account, decimal debit, decimal credit)
        {
            InquiryResult.Add(new MonthlyTrialBalanceResult { filterDate = filterDate, Category = category, AccountCode = account.GLAccountCode,
                AccountName = account.Description, Debit = debit, Credit = credit });
        }
    }
}
