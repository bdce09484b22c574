/*
 * Revalues outstanding foreign-currency AR documents as at Date and builds the journals for the
 * result. GetGLAccountCriteria narrows the accounts to a fixed filter and an optional code range.
 * GenerateRevaluationDetailsCore loads the aging rows for those accounts in a single query and
 * turns each matching row into a detail at the rate for Date. GenerateJournalEntriesCore reverses
 * the sign of the net adjustment, then posts it on Date and reverses it the following day. Date
 * and RevaluationDetails are shared by these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Sys;

namespace PelriNo.BO.AdvanceCurrency
{
    [NavigationItem("Currency"), ImageName("Currency")]
    [DefaultClassOptions]
    [SysaVelModule(ModuleValue.GEN)]
    [Persistent(@"ACR_AR")]
    public class AdvanceCurrencyRevaluationAR : AdvanceCurrencyRevaluation
    {
        public AdvanceCurrencyRevaluationAR(Session session) : base(session, RevaluateType.AR) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Assigned after base.AfterConstruction, so the working date is the value a new record
            // starts with.
            fDate = AppData.WorkingDate;
        }

        [NonPersistent, RuleUniqueValue(DefaultContexts.Save, CustomMessageTemplate = "Duplicate revaluation for date [{Date}]", ResultType = ValidationResultType.Warning)]
        public new DateTime Date
        {
            get => fDate;
            set => SetPropertyValue(nameof(Date), ref fDate, value);
        }


        /// <summary>
        /// Not stored, and filtered like GetGLAccountCriteria, so the chosen bound is always an
        /// eligible account.
        /// </summary>
        [XafDisplayName("Account Code From"), NonPersistent]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 15 And Currency.IsForeign = True"), VisibleInListView(false)]
        public GLAccount GLAccountFrom { get; set; }

        [XafDisplayName("Account Code To"), NonPersistent]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 15 And Currency.IsForeign = True"), VisibleInListView(false)]
        public GLAccount GLAccountTo { get; set; }

        /// <summary>
        /// The range ends are inclusive and optional; if only To is set, every eligible code up to
        /// and including it is kept.
        /// </summary>
        protected override DevExpress.Data.Filtering.CriteriaOperator GetGLAccountCriteria()
        {
            var op = new List<DevExpress.Data.Filtering.CriteriaOperator>();
            op.Add(DevExpress.Data.Filtering.CriteriaOperator.Parse("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 15 And Currency.IsForeign = True"));
            if (GLAccountFrom != null) op.Add(new DevExpress.Data.Filtering.BinaryOperator(nameof(GL.GLAccount.GLAccountCode), GLAccountFrom.GLAccountCode, DevExpress.Data.Filtering.BinaryOperatorType.GreaterOrEqual));
            if (GLAccountTo != null) op.Add(new DevExpress.Data.Filtering.BinaryOperator(nameof(GL.GLAccount.GLAccountCode), GLAccountTo.GLAccountCode, DevExpress.Data.Filtering.BinaryOperatorType.LessOrEqual));
            return DevExpress.Data.Filtering.CriteriaOperator.And(op);
        }
        protected override void GenerateRevaluationDetailsCore(IList<GLAccount> glAccounts, Session session)
        {
            // Quotes each code for the IN list and doubles embedded quotes; null codes become ''.
            IEnumerable<string> glCodes = from o in glAccounts select "'" + (o.GLAccountCode ?? string.Empty).Replace("'", "''") + "'";
            string glCodeList = string.Join(",", glCodes);
            // A single call covers all accounts. Results are sorted by date and then document
            // code, and details keep that order within each account.
            var query = "SELECT DocType,DocumentCode,DocumentDate,Outstanding,CurrencyRate,OutstandingLocal,CompanyCode " +
                        "FROM dbo.QFN_ACR_CustomerAging(" + "'" + Date.ToString("yyyy-MM-dd") + "'" + ",0,0,-2,-2,0) " +
                        "Where CompanyCode In (" + glCodeList + ") " +
                        "order by DocumentDate, DocumentCode";
            // Loaded once and reused for every account below.
            var outstanding = session.GetObjectsFromQuery<ACRItem>(query).ToArray();
            foreach (var gla in glAccounts)
            {
                // The rate depends on each account's currency, so accounts in mixed currencies are
                // revalued separately.
                decimal revRate = GetCurrencyRate(gla.Currency, Date, ClassInfo.FullName);
                var results = from o in outstanding
                              where o.CompanyCode == gla.GLAccountCode
                              select new AdvanceCurrencyRevaluationDetail(gla, o, revRate);
                RevaluationDetails.AddRange(results);
            }
        }

        /// <summary>
        /// The sign is flipped before choosing the gain or loss account. Example: adjustments
        /// summing to -50 give rShare 50, so the gain account is used. j1 posts -50 and 50, and j2,
        /// dated the next day, posts 50 and -50 so the two cancel. A zero net returns null and
        /// creates no journals.
        /// </summary>
        protected override Journal[] GenerateJournalEntriesCore()
        {
            decimal rShare = -(from o in RevaluationDetails select o.Adjustment).Sum();
            if (rShare == decimal.Zero) return null;

            GLAccount ccGLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.DebtorControlForeignExchangeAccount, Session);
            List<Journal> journals = new List<Journal>();
            Currencies localCurrency = Currencies.GetLocalCurrency(Session);
            GLAccount unrealisedGLAccount = null;
            if (rShare > decimal.Zero)
                unrealisedGLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.UnrealisedForexGain, Session);
            else
                unrealisedGLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.UnrealisedForexLoss, Session);


            Journal j1 = new Journal(Session)
            {
                Id = Guid.NewGuid(),
                DocDate = fDate,
                Currency = localCurrency,
                CurrencyRate = decimal.One,
                Description = GetDefaultDescription(ccGLAccount.Description, fDate),
                JournalEntryType = JournalEntryType.ACR_AR,
            };
            j1.Details.Add(CreateJournalDetail(unrealisedGLAccount, ccGLAccount, -rShare, j1));
            j1.Details.Add(CreateJournalDetail(ccGLAccount, unrealisedGLAccount, rShare, j1));
            // Totals come from the local debit and credit of both details.
            j1.TotalDebit = (from o in j1.Details select o.NetDebitLocal).Sum();
            j1.TotalCredit = (from o in j1.Details select o.NetCreditLocal).Sum();
            //Reversing Journals
            Journal j2 = new Journal(Session)
            {
                Id = Guid.NewGuid(),
                DocDate = fDate.AddDays(1),
                Currency = localCurrency,
                CurrencyRate = decimal.One,
                Description = GetDefaultDescription(ccGLAccount.Description, fDate.AddDays(1)),
                JournalEntryType = JournalEntryType.ACR_AR,
            };
            j2.Details.Add(CreateJournalDetail(unrealisedGLAccount, ccGLAccount, rShare, j2));
            j2.Details.Add(CreateJournalDetail(ccGLAccount, unrealisedGLAccount, -rShare, j2));
            j2.TotalDebit = (from o in j2.Details select o.NetDebitLocal).Sum();
            j2.TotalCredit = (from o in j2.Details select o.NetCreditLocal).Sum();

            // The posting is first in the array and the reversal second.
            journals.Add(j1);
            journals.Add(j2);
            return journals.ToArray();
        }
    }
}
