/*
 * Revalues GL accounts. The user chooses a date and an optional account code range, which select
 * active, non-sub, revaluation-flagged accounts. For each account, the foreign and local
 * transaction balances up to the date are summed. A detail is recorded when the carrying rate
 * differs from the period rate, or when only a local balance remains, and the adjustment is
 * nonzero. Each detail then becomes one two-line journal in local currency between the account and
 * the unrealised forex gain or loss GL account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.BO.GL;
using PelriNo.Sys;
using PelriNo.Exceptions;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.Common;

namespace PelriNo.BO.AdvanceCurrency
{
    [DefaultClassOptions]
    [ImageName("Currency")]
    [Persistent("ACR_GL")]
    [NavigationItem("Currency")]
    [SysaVelModule(ModuleValue.Currency)]
    public class AdvanceCurrencyRevaluationGL : AdvanceCurrencyRevaluation
    {
        public AdvanceCurrencyRevaluationGL(Session session) : base(session, RevaluateType.GL) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            fDate = AppData.WorkingDate;
        }

        /// <summary>
        /// An editable wrapper over the saved fDate field. The uniqueness rule only warns when a
        /// revaluation for the same date already exists; it does not block the save.
        /// </summary>
        [NonPersistent]
        [RuleUniqueValue(DefaultContexts.Save, CustomMessageTemplate = "Duplicate revaluation for date [{Date}]", ResultType = ValidationResultType.Warning)]
        public DateTime Date
        {
            get { return fDate; }
            set { SetPropertyValue("Date", ref fDate, value); }
        }

        /// <summary>
        /// The range bounds are not saved and only narrow the account selection while generating.
        /// </summary>
        [NonPersistent]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND IsRevaluation = True")]
        [XafDisplayName("Account Code From")]
        [VisibleInListView(false)]
        public GLAccount GLAccountFrom { get; set; }

        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND IsRevaluation = True")]
        [NonPersistent]
        [XafDisplayName("Account Code To")]
        [VisibleInListView(false)]
        public GLAccount GLAccountTo { get; set; }

        protected override CriteriaOperator GetGLAccountCriteria()
        {
            var criteria = new List<CriteriaOperator>();
            criteria.Add(CriteriaOperator.Parse("IsActive = True AND IsSubAccount = False AND IsRevaluation = True"));
            // Both bounds are inclusive comparisons on GLAccountCode. A bound left empty leaves
            // that end of the range open.
            if (GLAccountFrom != null)
                criteria.Add(new BinaryOperator("GLAccountCode", GLAccountFrom.GLAccountCode, BinaryOperatorType.GreaterOrEqual));

            if (GLAccountTo != null)
                criteria.Add(new BinaryOperator("GLAccountCode", GLAccountTo.GLAccountCode, BinaryOperatorType.LessOrEqual));

            return CriteriaOperator.And(criteria);
        }


        protected override void GenerateRevaluationDetailsCore(IList<GLAccount> glAccounts, Session session)
        {
            foreach (GLAccount account in glAccounts)
            {
                // The foreign sum counts only transactions in a foreign currency, while the local
                // sum counts every transaction. Both include postings on the revaluation date.
                decimal sumForeign = (from o in new XPQuery<GLTransaction>(Session)
                                      where o.GLAccount == account && o.Currency.IsForeign && o.PostingDate <= Date
                                      select o.DebitForeign - o.CreditForeign).Sum();

                decimal sumLocal = (from o in new XPQuery<GLTransaction>(Session)
                                    where o.GLAccount == account && o.PostingDate <= Date
                                    select o.DebitLocal - o.CreditLocal).Sum();

                // Accounts with no balance of either kind are skipped before a rate lookup.
                if (sumForeign == 0 && sumLocal == 0)
                    continue;

                decimal rate = GetCurrencyRate(account.Currency, Date, this.ClassInfo.FullName);


                // With no foreign balance the revalued amount is 0, so the adjustment clears the
                // whole local balance. A residual of 30 gives an adjustment of 30, or -30 for BAC
                // and CAC accounts.
                if (sumForeign == 0)
                {
                    var item = new ACRItem(Session) { CurrencyRate = 0, Outstanding = 0, OutstandingLocal = sumLocal };
                    AdvanceCurrencyRevaluationDetail arvdetail = new AdvanceCurrencyRevaluationDetail(account, item, rate);
                    decimal diff = 0m;
                    if (arvdetail.GLAccount.SACode == SAType.BAC || arvdetail.GLAccount.SACode == SAType.CAC)
                        diff = arvdetail.RevaluateAmount - item.OutstandingLocal;
                    else
                        diff = item.OutstandingLocal - arvdetail.RevaluateAmount;

                    if (diff != 0)
                        RevaluationDetails.Add(arvdetail);

                }
                else
                {
                    // The carrying rate is local over foreign, rounded to 6 places; the foreign
                    // sum is nonzero here. For example, 4200 / 1000 gives 4.2. Against a period
                    // rate of 4.25 this differs, so a detail is built. If the rates are equal, the
                    // account is skipped.
                    var ccr = AdjustmentHelper.RoundUp(sumLocal / sumForeign, 6);

                    if (ccr != rate)
                    {
                        var item = new ACRItem(Session) { CurrencyRate = ccr, Outstanding = sumForeign, OutstandingLocal = sumLocal };
                        AdvanceCurrencyRevaluationDetail arvdetail = new AdvanceCurrencyRevaluationDetail(account, item, rate);
                        decimal diff = 0m;

                        if (arvdetail.GLAccount.SACode == SAType.BAC || arvdetail.GLAccount.SACode == SAType.CAC)
                            diff = arvdetail.RevaluateAmount - item.OutstandingLocal;
                        else
                            diff = item.OutstandingLocal - arvdetail.RevaluateAmount;

                        // A detail is still dropped when the rates differ but the rounded revalued
                        // amount equals the carrying amount.
                        if (diff != 0)
                            RevaluationDetails.Add(arvdetail);
                    }
                }

            }
        }

        protected override PelriNo.BO.GL.Journal[] GenerateJournalEntriesCore()
        {
            List<PelriNo.BO.GL.Journal> jels = new List<PelriNo.BO.GL.Journal>();
            foreach (AdvanceCurrencyRevaluationDetail revaluationDetail in this.RevaluationDetails)
            {
                GLAccount account = revaluationDetail.GLAccount;
                decimal balanceLocal = revaluationDetail.Adjustment;

                var localCurrency = Currencies.GetLocalCurrency(Session);

                GLAccount dia = null;
                // The loss account is used when the adjustment is negative or when there is no
                // foreign balance. Otherwise the gain account is used.
                if (balanceLocal < 0 || revaluationDetail.Outstanding == 0)
                    dia = DefaultInterfaceAccounts.GetDIA(DIAType.UnrealisedForexLossGL, Session);
                else
                    dia = DefaultInterfaceAccounts.GetDIA(DIAType.UnrealisedForexGainGL, Session);

                // Each journal is in local currency at rate 1, since GL revaluation lines carry
                // only local amounts.
                PelriNo.BO.GL.Journal jel = new PelriNo.BO.GL.Journal(Session)
                {
                    Id = Guid.NewGuid(),
                    DocDate = fDate,
                    Currency = localCurrency,
                    CurrencyRate = 1m,
                    Description = GetDefaultDescription(account.Description, fDate),
                    JournalEntryType = JournalEntryType.ACR_GL
                };

                // The two lines mirror each other, so debits equal credits. An adjustment of 50
                // debits the account 50 and credits the interface account 50.
                jel.Details.Add(CreateJournalDetail(dia, account, -balanceLocal, jel));
                jel.Details.Add(CreateJournalDetail(account, dia, balanceLocal, jel));

                // Totals are taken from the net local columns, which are the only ones
                // CreateJournalDetail fills for GL revaluations.
                jel.TotalDebit = jel.Details.Sum(o => o.NetDebitLocal);
                jel.TotalCredit = jel.Details.Sum(o => o.NetCreditLocal);

                jels.Add(jel);
            }

            return jels.ToArray();
        }
    }
}
