/*
 * Stores one link between a revaluation and one of its journals, and shows that journal's
 * description and totals.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Sys;
using System;

namespace PelriNo.BO.AdvanceCurrency
{
    [SysaVelModule(ModuleValue.GEN)]
    [Persistent(@"ACR_JournalLink")]
    public class AdvanceCurrencyRevaluationJournalLink : XPBaseObject
    {
        private Guid _Id;
        private AdvanceCurrencyRevaluation _AdvanceCurrencyRevaluation;
        private Journal _Journal;
        /// <summary>
        /// Internal, so links can be created only inside this assembly.
        /// </summary>
        internal AdvanceCurrencyRevaluationJournalLink(Session session) : base(session) { }

        /// <summary>
        /// XPO generates the Guid key itself.
        /// </summary>
        [Key(true), VisibleInDetailView(false)]
        public Guid Id
        {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }

        [Association("AdvanceCurrencyRevaluation-AdvanceCurrencyRevaluationJournalLinks")]
        public AdvanceCurrencyRevaluation AdvanceCurrencyRevaluation
        {
            get => _AdvanceCurrencyRevaluation;
            set => SetPropertyValue(nameof(AdvanceCurrencyRevaluation), ref _AdvanceCurrencyRevaluation, value);
        }
        /// <summary>
        /// Stored in the JournalId column. Being aggregated, the journal is treated as part of the
        /// link and deleted with it.
        /// </summary>
        [Persistent("JournalId")]
        [Aggregated]
        public Journal Journal { get => _Journal; set => SetPropertyValue(nameof(Journal), ref _Journal, value); }

        [NonPersistent]
        public string Description => Journal?.Description;
        /// <summary>
        /// Shows zero, and Description shows null, when no journal is set.
        /// </summary>
        [NonPersistent]
        public decimal TotalDebit => Journal == null ? decimal.Zero : Journal.TotalDebit;
        [NonPersistent]
        public decimal TotalCredit => Journal == null ? decimal.Zero : Journal.TotalCredit;
    }
}
