/*
 * Stores a matched imported service against a payment, with an AP control account and a tax code.
 * Each header owns detail rows. Each detail row points at one source line, a journal, bill or AP
 * debit note detail, through three separate foreign keys that AccountItem exposes as a single
 * ITaxableAccountDetailItem. Because the details are aggregated, they are deleted together with
 * their header.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.BO.AP
{
    public class ImportedServiceMatched : XPBaseObject
    {
        public ImportedServiceMatched(Session session) : base(session)
        {
        }

        private Guid _Id;

        [Key(true)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        private Payment _Payment;

        [Persistent("PaymentId")]
        [VisibleInDetailView(false)]
        public Payment Payment
        {
            get { return _Payment; }
            set { SetPropertyValue(nameof(Payment), ref _Payment, value); }
        }

        private GLAccount _GLAccount;

        /// <summary>
        /// Lookup offers only GL accounts whose special account code is AP.
        /// </summary>
        [Persistent("GLAccountId")]
        [DataSourceCriteria("SpecialAccount.SpecialAccountCode = 'AP'")]
        public GLAccount GLAccount
        {
            get { return _GLAccount; }
            set { SetPropertyValue(nameof(GLAccount), ref _GLAccount, value); }
        }

        private TaxCodes _TaxCode;

        /// <summary>
        /// Lookup offers tax codes of class 6 that are active or have no IsActive value.
        /// </summary>
        [Persistent("TaxCodeId")]
        [DataSourceCriteria("ISNULL(IsActive, True) = True And TaxClass = 6")]
        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }
        }

        /// <summary>
        /// The Aggregated attribute makes the details part of the header, so they are saved and
        /// deleted with it.
        /// </summary>
        [Association("ImportedServiceMatched-ImportedServiceMatchedDetails"), Aggregated]
        [VisibleInDetailView(false)]
        public XPCollection<ImportedServiceMatchedDetails> ImportedServiceMatchedDetails
        {
            get { return GetCollection<ImportedServiceMatchedDetails>(nameof(ImportedServiceMatchedDetails));  }
        }
    }

    public class ImportedServiceMatchedDetails : XPBaseObject
    {
        public ImportedServiceMatchedDetails(Session session) : base(session)
        {
        }

        private Guid _Id;

        [Key(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        private ImportedServiceMatched _ImportedServiceMatched;

        [Association("ImportedServiceMatched-ImportedServiceMatchedDetails")]
        [Persistent("ImportedServiceMatchedId")]
        public ImportedServiceMatched ImportedServiceMatched
        {
            get { return _ImportedServiceMatched; }
            set { SetPropertyValue(nameof(ImportedServiceMatched), ref _ImportedServiceMatched, value); }
        }

        /// <summary>
        /// Only one of these three keys is meant to be filled; the AccountItem setter clears the
        /// other two.
        /// </summary>
        [Persistent("FromJournalDetailId")]
        private JournalDetail fFromJournalDetail;

        [Persistent("FromBillDetailId")]
        private BillDetails fFromBillDetail;

        [Persistent("FromAPDNDetailId")]
        private APDNDetails fFromAPDNDetail;

        [NonPersistent]
        public ITaxableAccountDetailItem AccountItem
        {
            get
            {
                // If more than one key is filled, the journal line is returned first, then the
                // bill line, then the debit note line.
                if (fFromJournalDetail != null) return fFromJournalDetail;
                else if (fFromBillDetail != null) return fFromBillDetail;
                else if (fFromAPDNDetail != null) return fFromAPDNDetail;
                return null;
            }
            set
            {
                // All three keys are cleared first, so switching to a different source type leaves
                // no stale key. A null value, or a type other than the three, leaves every key
                // empty.
                fFromJournalDetail = null;
                fFromBillDetail = null;
                fFromAPDNDetail = null;
                if (value == null)
                    return;
                if (value is JournalDetail)
                    fFromJournalDetail = (JournalDetail)value;
                else if (value is APDNDetails)
                    fFromAPDNDetail = (APDNDetails)value;
                else if (value is BillDetails)
                    fFromBillDetail = (BillDetails)value;
            }
        }

        private decimal _Amount;

        /// <summary>
        /// A decimal stored on the detail, next to the source line chosen through AccountItem.
        /// </summary>
        public decimal Amount
        {
            get { return _Amount; }
            set { SetPropertyValue(nameof(Amount), ref _Amount, value); }
        }
    }

}
