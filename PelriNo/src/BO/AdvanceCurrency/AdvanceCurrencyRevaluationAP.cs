/*
 * Revalues outstanding foreign-currency AP documents as at Date and builds the journals for the
 * result. GetGLAccountCriteria picks the accounts: a fixed filter plus an optional inclusive code
 * range. GenerateRevaluationDetailsCore reads outstanding documents for all of those accounts in
 * one query and adds one detail per row, priced at the account currency's rate for Date.
 * GenerateJournalEntriesCore nets the details' adjustments into a posting on Date and a reversal
 * dated the next day. All three share Date and RevaluationDetails.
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
    [Persistent(@"ACR_AP")]
    public class AdvanceCurrencyRevaluationAP : AdvanceCurrencyRevaluation
    {
        public AdvanceCurrencyRevaluationAP(Session session) : base(session, RevaluateType.AP) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Sets the backing field after the base setup, so a new revaluation starts on the
            // working date.
            fDate = AppData.WorkingDate;
        }

        /// <summary>
        /// Hides the base Date with a non-persistent property over the same fDate field; a second
        /// revaluation with the same date gives a warning on save rather than an error.
        /// </summary>
        [NonPersistent, RuleUniqueValue(DefaultContexts.Save, CustomMessageTemplate = "Duplicate revaluation for date [{Date}]", ResultType = ValidationResultType.Warning)]
        public new DateTime Date
        {
            get => fDate;
            set => SetPropertyValue(nameof(Date), ref fDate, value);
        }


        /// <summary>
        /// Not stored. The lookup uses the same filter as GetGLAccountCriteria, so it offers only
        /// accounts that can pass it.
        /// </summary>
        [XafDisplayName("Account Code From"), NonPersistent]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 14 And Currency.IsForeign = True"), VisibleInListView(false)]
        public GLAccount GLAccountFrom { get; set; }

        [XafDisplayName("Account Code To"), NonPersistent]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 14 And Currency.IsForeign = True"), VisibleInListView(false)]
        public GLAccount GLAccountTo { get; set; }

        /// <summary>
        /// Adds a bound only for each end that is set, and with neither set every account passing
        /// the fixed filter is taken. Example: From 2100 and To 2199 keep codes 2100 through 2199,
        /// compared as strings.
        /// </summary>
        protected override DevExpress.Data.Filtering.CriteriaOperator GetGLAccountCriteria()
        {
            var op = new List<DevExpress.Data.Filtering.CriteriaOperator>();
            op.Add(DevExpress.Data.Filtering.CriteriaOperator.Parse("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 14 And Currency.IsForeign = True"));
            if (GLAccountFrom != null) op.Add(new DevExpress.Data.Filtering.BinaryOperator(nameof(GL.GLAccount.GLAccountCode), GLAccountFrom.GLAccountCode, DevExpress.Data.Filtering.BinaryOperatorType.GreaterOrEqual));
            if (GLAccountTo != null) op.Add(new DevExpress.Data.Filtering.BinaryOperator(nameof(GL.GLAccount.GLAccountCode), GLAccountTo.GLAccountCode, DevExpress.Data.Filtering.BinaryOperatorType.LessOrEqual));
            return DevExpress.Data.Filtering.CriteriaOperator.And(op);
        }
        protected override void GenerateRevaluationDetailsCore(IList<GL.GLAccount> glAccounts, Session session)
        {
            // Wraps each code in quotes and doubles any inner quote, so AB'1 becomes 'AB''1'; a
            // null code becomes an empty literal.
            IEnumerable<string> glCodes = from o in glAccounts select "'" + (o.GLAccountCode ?? string.Empty).Replace("'", "''") + "'";
            string glCodeList = string.Join(",", glCodes);
            // The date is passed as yyyy-MM-dd. Rows are ordered by document date and then code,
            // which is the order each account's details are added in.
            var query = "SELECT DocType,DocumentCode,DocumentDate,Outstanding,CurrencyRate,OutstandingLocal,CompanyCode " +
                        "FROM dbo.QFN_ACR_GetAPOutstanding(" + "'" + Date.ToString("yyyy-MM-dd") + "'" + ",0,0,0) " +
                        "Where CompanyCode In (" + glCodeList + ") " +
                        "order by DocumentDate, DocumentCode";
            // Materialised once, so the per-account loop filters this array instead of running the
            // query again.
            var outstanding = session.GetObjectsFromQuery<ACRItem>(query).ToArray();
            foreach (var gla in glAccounts)
            {
                // Each account gets the rate of its own currency at Date.
                decimal revRate = GetCurrencyRate(gla.Currency, Date, ClassInfo.FullName);
                var results = from o in outstanding
                              where o.CompanyCode == gla.GLAccountCode
                              select new AdvanceCurrencyRevaluationDetail(gla, o, revRate);
                RevaluationDetails.AddRange(results);
            }
        }

        /// <summary>
        /// Returns null when the adjustments net to zero; a positive total uses the gain account
        /// and a negative one the loss account. Example: adjustments of 30 and -10 give 20, so the
        /// gain account is used. j1 takes lines of -20 and 20 against the control account, and j2
        /// repeats them with the signs swapped to undo j1.
        /// </summary>
        protected override Journal[] GenerateJournalEntriesCore()
        {
            decimal rShare = (from o in RevaluationDetails select o.Adjustment).Sum();
            if (rShare == decimal.Zero) return null;

            GLAccount ccGLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CreditorControlForeignExchangeAccount, Session);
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
                JournalEntryType = JournalEntryType.ACR_AP,
            };
            j1.Details.Add(CreateJournalDetail(unrealisedGLAccount, ccGLAccount, -rShare, j1));
            j1.Details.Add(CreateJournalDetail(ccGLAccount, unrealisedGLAccount, rShare, j1));
            // Summed after both lines exist, in local amounts, to match the journal's local
            // currency at rate one.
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
                JournalEntryType = JournalEntryType.ACR_AP,
            };
            j2.Details.Add(CreateJournalDetail(unrealisedGLAccount, ccGLAccount, rShare, j2));
            j2.Details.Add(CreateJournalDetail(ccGLAccount, unrealisedGLAccount, -rShare, j2));
            j2.TotalDebit = (from o in j2.Details select o.NetDebitLocal).Sum();
            j2.TotalCredit = (from o in j2.Details select o.NetCreditLocal).Sum();

            journals.Add(j1);
            journals.Add(j2);
            return journals.ToArray();
        }
    }
}
