/*
 * Runs a foreign-currency revaluation. Generate picks GL accounts using criteria from the
 * subclass. It checks that the interface accounts and each currency's forex gain and loss accounts
 * exist, deletes the old details, and lets the subclass rebuild them. It then replaces the
 * journals: earlier linked journals are cleaned up and deleted, the subclass builds new ones, they
 * are numbered in date order, and each is posted to the GL and linked back. _DateFormat is set at
 * the start of Generate and read by GetDefaultDescription during journal building. Subclasses
 * share GetCurrencyRate and CreateJournalDetail.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.Posting;
using PelriNo.Exceptions;
using PelriNo.Sys;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using PelriNo.Common;
using PelriNo.BO.Maint;
using PelriNo.Helpers;

namespace PelriNo.BO.AdvanceCurrency
{
    [ImageName("Currency")]
    [Persistent("ACR")]
    [SysaVelModule(ModuleValue.Currency)]
    public abstract class AdvanceCurrencyRevaluation : XPBaseObject
    {
        /// <summary>
        /// The type is fixed at construction. It is stored in fRevaluateType and exposed read-only,
        /// and CreateJournalDetail uses it to decide whether foreign columns are filled.
        /// </summary>
        public AdvanceCurrencyRevaluation(Session session, RevaluateType revaluateType) : base(session)
        {
            fRevaluateType = revaluateType;
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // AfterConstruction runs only for newly created objects, so loaded records keep their
            // saved date.
            fDate = AppData.WorkingDate;
        }

        Guid _Id;

        [Key(true)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        /// <summary>
        /// Kept protected so a subclass can expose an editable date property. RevaluateDate below
        /// is only a read-only view of this field.
        /// </summary>
        [Persistent("Date"), DbType("Date")]
        protected DateTime fDate;

        [Persistent("RevaluateType")]
        protected RevaluateType fRevaluateType;

        [VisibleInDetailView(false)]
        [NonPersistent]
        public RevaluateType RevaluateType
        {
            get
            {
                return fRevaluateType;
            }
        }

        [NonPersistent, VisibleInDetailView(false)]
        public DateTime RevaluateDate
        {
            get
            {
                return fDate;
            }
        }

        /// <summary>
        /// The details are rebuilt by Generate, so manual add and remove are turned off.
        /// </summary>
        [Association("AdvanceCurrencyRevaluation-AdvanceCurrencyRevaluationDetails"), Aggregated]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        public XPCollection<AdvanceCurrencyRevaluationDetail> RevaluationDetails
        {
            get
            {
                return GetCollection<AdvanceCurrencyRevaluationDetail>("RevaluationDetails");
            }
        }

        [Association("AdvanceCurrencyRevaluation-AdvanceCurrencyRevaluationJournalLinks"), Aggregated]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        public XPCollection<AdvanceCurrencyRevaluationJournalLink> AdvanceCurrencyRevaluationJournalLinks
        {
            get
            {
                return GetCollection<AdvanceCurrencyRevaluationJournalLink>("AdvanceCurrencyRevaluationJournalLinks");
            }
        }

        /// <summary>
        /// Falls back to dd/MM/yyyy when the system setting is empty.
        /// </summary>
        private string _DateFormat;

        protected abstract CriteriaOperator GetGLAccountCriteria();

        protected abstract void GenerateRevaluationDetailsCore(IList<GLAccount> glaccounts, Session session);

        public void Generate()
        {
            _DateFormat = SystemData.GetSystemData<string>(Session, "DateFormat", null);
            if (string.IsNullOrEmpty(_DateFormat))
                _DateFormat = "dd/MM/yyyy";

            var criteria = GetGLAccountCriteria();
            var glaccounts = new XPCollection<GLAccount>(Session, criteria);
            // An already loaded collection is reloaded so the account objects reflect current
            // database values before they are used.
            if (glaccounts.IsLoaded)
                Session.Reload(glaccounts);

            // Validation runs before anything is deleted. If an account is missing, the exception
            // leaves the existing details and journals in place.
            ValidatePostingAccounts(glaccounts);

            // Old details are removed so that regeneration replaces them instead of adding
            // duplicates.
            Session.Delete(RevaluationDetails);

            GenerateRevaluationDetailsCore(glaccounts, Session);

            GenerateJournalEntries();
        }

        /// <summary>
        /// All six default interface accounts must exist, and if any is missing one exception names
        /// all six. Each distinct currency of the non-AR, non-AP accounts must also have both a
        /// foreign gain and a foreign loss account.
        /// </summary>
        private void ValidatePostingAccounts(IList<GLAccount> glaccounts)
        {
            var debtorForeign = DefaultInterfaceAccounts.GetDIA(DIAType.DebtorControlForeignExchangeAccount, base.Session);
            var creditorForeign = DefaultInterfaceAccounts.GetDIA(DIAType.CreditorControlForeignExchangeAccount, base.Session);
            var unrealiseds = DefaultInterfaceAccounts.GetDIA(DIAType.UnrealisedForexGain, base.Session);
            var unrealisedl = DefaultInterfaceAccounts.GetDIA(DIAType.UnrealisedForexLoss, base.Session);
            var unrealisedglg = DefaultInterfaceAccounts.GetDIA(DIAType.UnrealisedForexGainGL, base.Session);
            var unrealisedgll = DefaultInterfaceAccounts.GetDIA(DIAType.UnrealisedForexLossGL, base.Session);
            if (debtorForeign == null || creditorForeign == null || unrealiseds == null || unrealisedl == null || unrealisedglg == null || unrealisedgll == null)
                throw new DefaultInterfaceAccountNotDefined(DIAType.DebtorControlForeignExchangeAccount,
                    DIAType.CreditorControlForeignExchangeAccount, DIAType.UnrealisedForexGain, DIAType.UnrealisedForexLoss, DIAType.UnrealisedForexGainGL, DIAType.UnrealisedForexLossGL);

            var currencies = from o in glaccounts where o.SACode != SAType.AR && o.SACode != SAType.AP select o.Currency;
            foreach (var currency in currencies.Distinct())
            {
                var g = Currencies.GetForeignGainAccount(Session, currency.Id);
                var l = Currencies.GetForeignLossAccount(Session, currency.Id);
                if (g == null || l == null)
                    throw new ForexAccountNotDefinedException(currency.Id);
            }
        }

        /// <summary>
        /// An exact single-day period (DateFrom and DateTo both equal to date) wins. Otherwise the
        /// first period found that contains the date is used. For example, with a period for all of
        /// January at 4.2 and a 15 January-only period at 4.3, a date of 15 January gives 4.3. AP
        /// revaluations use the purchase rate and all others use the sales rate. A missing or zero
        /// rate falls back to the currency's default rate.
        /// </summary>
        protected static decimal GetCurrencyRate(Currencies currency, DateTime date, string fullName)
        {
            CurrencyRateByPeriod rate = new XPQuery<CurrencyRateByPeriod>(currency.Session).Where(o => o.CurrencyId == currency && o.DateFrom == date && date == o.DateTo).FirstOrDefault();
            if (rate == null)
            {
                rate = new XPQuery<CurrencyRateByPeriod>(currency.Session).Where(o => o.CurrencyId == currency && o.DateFrom <= date && date <= o.DateTo).FirstOrDefault();

            }

            if (fullName == "PelriNo.BO.AdvanceCurrency.AdvanceCurrencyRevaluationAP")
            {
                return (rate == null || rate.PurchaseRate == decimal.Zero) ? currency.DefaultPurchaseRate : rate.PurchaseRate;
            }
            else
            {
                return (rate == null || rate.SalesRate == decimal.Zero) ? currency.DefaultSalesRate : rate.SalesRate;
            }
        }

        protected abstract GL.Journal[] GenerateJournalEntriesCore();

        private void GenerateJournalEntries()
        {
            // Old journals are deleted before the empty check, so a run with no details ends with
            // no journals.
            DeleteJournalEntries();

            if (this.RevaluationDetails.Count == 0)
                return;

            var journals = new List<Journal>();
            var acrp = GenerateJournalEntriesCore();
            if (acrp != null)
                journals.AddRange(acrp);

            // Codes are assigned before posting, so each journal is posted with its document code
            // already set.
            AssignDocumentCode(journals);

            foreach (Journal journal in journals)
            {
                GLPostingHelper.PostDocToGL<Journal>(Session, journal, true);
                this.AdvanceCurrencyRevaluationJournalLinks.Add(new AdvanceCurrencyRevaluationJournalLink(Session) { Journal = journal });
            }
        }

        private void DeleteJournalEntries()
        {
            foreach (AdvanceCurrencyRevaluationJournalLink link in this.AdvanceCurrencyRevaluationJournalLinks)
            {
                GLPostingHelper.CleanUp(Session, link.Journal.Id);
            }

            Session.Delete(AdvanceCurrencyRevaluationJournalLinks);
        }

        /// <summary>
        /// Journals are processed in DocDate order. For each one, GenerateNextDocCode is called
        /// again with the previous candidate until it returns a code not already taken within this
        /// batch.
        /// </summary>
        private void AssignDocumentCode(List<Journal> journalEntries)
        {
            TransactionCodes doctransactioncode = AutoCodeGenerator.GetDefaultFormat(Session, TableType.Journals);

            List<string> usedDocCodes = new List<string>();
            foreach (var item in journalEntries.OrderBy(o => o.DocDate).ToArray())
            {
                string docCode = null;

                do
                {
                    docCode = AutoCodeGenerator.GenerateNextDocCode(doctransactioncode, item.DocDate, null, docCode);
                } while (usedDocCodes.Contains(docCode));

                item.DocCode = docCode;
                usedDocCodes.Add(docCode);
            }
        }

        /// <summary>
        /// Formats the date with _DateFormat, which Generate sets before any journals are built.
        /// </summary>
        protected string GetDefaultDescription(string accountName, DateTime date)
        {
            return string.Format("Being Revaluations for [{0}] on {1}", accountName, date.ToString(_DateFormat));
        }

        /// <summary>
        /// The line is described with the other account's description. A positive amount becomes a
        /// debit. A zero or negative amount becomes a credit of its absolute value, so -150 sets
        /// the credit columns to 150.
        /// </summary>
        protected JournalDetail CreateJournalDetail(GLAccount glaccount, GLAccount fromAccount, decimal amount, Journal journal)
        {
            var jd = new JournalDetail(glaccount.Session)
            {
                Id = Guid.NewGuid(),
                GLAccount = glaccount,
                Description = fromAccount.Description,
                Journal = journal
            };

            if (amount > 0)
            {
                jd.NetDebitLocal = jd.NetDebitForeign = jd.DebitLocal = jd.DebitForeign = amount;
            }
            else
            {
                jd.NetCreditLocal = jd.NetCreditForeign = jd.CreditLocal = jd.CreditForeign = -amount;
            }
            // For GL revaluations the foreign columns, just filled above, are reset to zero,
            // leaving only the local debit or credit.
            if (this.RevaluateType == RevaluateType.GL)
            {
                jd.DebitForeign = jd.CreditForeign = 0;
                jd.NetCreditForeign = jd.NetDebitForeign = 0;

                if (amount > 0)
                {
                    jd.NetDebitLocal = jd.DebitLocal = amount;
                }
                else
                {
                    jd.NetCreditLocal = jd.CreditLocal = -amount;
                }

            }


            return jd;
        }
    }
}
