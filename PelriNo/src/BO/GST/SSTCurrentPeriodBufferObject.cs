/*
 * Defines two persisted records used for SST bad debt entries. The first keeps the outstanding tax
 * amount of one document, keyed by that document's Id. The second ties a recovery journal detail
 * to a receipt Id and a PayForId, under a generated integer key.
 */
using display=DevExpress.ExpressApp.DC.XafDisplayNameAttribute;
using persistent=DevExpress.Xpo.PersistentAttribute;
using PelriNo.BO.GL;
using System;
using DevExpress.Xpo;

namespace PelriNo.BO.GST
{
    [Persistent("SSTBadDebtPastEntries")]
    public class SSTBadDebtPastEntry: XPBaseObject
    {
        private Guid _DocumentId;
        private decimal _OutstandingTaxAmount = 0m;

        public SSTBadDebtPastEntry(Session session) : base(session) { }
        /// <summary>
        /// The key is not generated, so DocumentId must be set before saving, for example through
        /// this method. A second row for the same document collides on the key.
        /// </summary>
        public void Initialize(Guid documentId, decimal outstandingTaxAmount)
        {
            DocumentId = documentId;
            OutstandingTaxAmount = outstandingTaxAmount;
        }

        [Key()]
        public Guid DocumentId
        {
            get { return _DocumentId; }
            set { SetPropertyValue<Guid>("DocumentId", ref _DocumentId, value); }
        }
        /// <summary>
        /// Stored in a decimal(28,2) column, which keeps two decimal places.
        /// </summary>
        [DbType("decimal(28,2)")]
        public decimal OutstandingTaxAmount
        {
            get { return _OutstandingTaxAmount; }
            set { SetPropertyValue<decimal>("OutstandingTaxAmount", ref _OutstandingTaxAmount, value); }
        }
    }

    [Persistent("SSTBadDebtRecoverPastEntries")]
    public class SSTBadDebtRecoverPastEntry: XPBaseObject
    {
        private int _Key;
        private JournalDetail _PaymentRecoverJournalDtl;
        private Guid _ReceiptId;
        private Guid _PayForId;

        public SSTBadDebtRecoverPastEntry(Session session) : base(session) { }

        /// <summary>
        /// With Key(true), XPO generates this integer on save.
        /// </summary>
        [Key(true)]
        public int Key
        {
            get { return _Key; }
            set { SetPropertyValue<int>("Key", ref _Key, value); }
        }

        /// <summary>
        /// A plain reference with no association, stored as a link to the journal detail row.
        /// </summary>
        public JournalDetail PaymentRecoverJournalDtl
        {
            get { return _PaymentRecoverJournalDtl; }
            set { SetPropertyValue<JournalDetail>("PaymentRecoverJournalDtl", ref _PaymentRecoverJournalDtl, value); }
        }

        public Guid ReceiptId
        {
            get
            {
                return _ReceiptId;
            }
            set
            {
                SetPropertyValue<Guid>(nameof(ReceiptId), ref _ReceiptId, value);
            }
        }

        public Guid PayForId
        {
            get
            {
                return _PayForId;
            }
            set
            {
                SetPropertyValue<Guid>(nameof(PayForId), ref _PayForId, value);
            }
        }
    }
}
