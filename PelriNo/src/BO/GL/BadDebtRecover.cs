/*
 * Represents a bad-debt recovery document that XPO persists, and it answers the accounting
 * interfaces mostly by reading from its linked Journal. Its own fields hold the Journal link, two
 * GL accounts, a tax code and a set of owned detail lines. Date, code, currency, rate, description
 * and cancellation state all come from the Journal, with fixed fallback values when no Journal is
 * linked. Totals, project, department, cost centre and the header GL account are fixed at zero or
 * null, and the journal type is the constant "JV".
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using System.ComponentModel;
using PelriNo.Interfaces;
using PelriNo.Common;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using DevExpress.ExpressApp.Utils;

namespace PelriNo.BO.GL
{
    public class BadDebtRecover : XPBaseObject, IAccountDoc, IObjectStatus, IBadDebtRecovery, ITaxDate
    {
        public BadDebtRecover(Session session) : base(session) { }

        private Journal _Journal;
        private GLAccount _GLAccount;
        private Guid _Id;
        private GLAccount _ToGLAccount;
        private TaxCodes _TaxCode;
        /// <summary>
        /// Key(true) makes XPO generate a new Guid for each new object, so callers need not set Id.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }
        [NonPersistent]
        public DateTime RecoverDate { get { return Journal == null ? DateTime.MinValue : Journal.DocDate; } }
        /// <summary>
        /// The association name must match the one declared on the Journal side for XPO to pair the
        /// two ends, and the value is stored in the JournalId column.
        /// </summary>
        [Association("BadDebtRecoverReferencesJournals")]
        [Persistent("JournalId")]
        public Journal Journal
        {
            get
            {
                return _Journal;
            }
            set
            {
                SetPropertyValue<Journal>(nameof(Journal), ref _Journal, value);
            }
        }
        [Persistent("GLAccountId")]
        public GLAccount GLAccount
        {
            get { return _GLAccount; }
            set { SetPropertyValue(nameof(GLAccount), ref _GLAccount, value); }
        }
        [Persistent("ToGLAccountId")]
        public GLAccount ToGLAccount
        {
            get { return _ToGLAccount; }
            set { SetPropertyValue(nameof(ToGLAccount), ref _ToGLAccount, value); }
        }
        [Persistent("TaxCodeId")]
        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }
        }



        /// <summary>
        /// Aggregated means the detail lines belong to this recovery: they are saved with it and
        /// deleted when it is deleted.
        /// </summary>
        [Association("BadDebtRecover-BadDebtRecoverDetail"), Aggregated]
        public XPCollection<BadDebtRecoverDetail> BadDebtRecoverDetail { get { return GetCollection<BadDebtRecoverDetail>("BadDebtRecoverDetail"); } }

        #region IAccountDoc Members

        /// <summary>
        /// The side is DR only when GLAccount's SACode is AR, and CR in every other case, including
        /// a null GLAccount. For example, an AR control account gives DR and an AP account gives
        /// CR.
        /// </summary>
        DRCR IAccountDoc.DRCR
        {
            get
            {
                if (GLAccount != null)
                    return GLAccount.SACode == SAType.AR ? DRCR.DR : DRCR.CR;
                else
                    return DRCR.CR;
            }
        }

        string IDocBase.DocCode
        {
            get
            {
                if (_Journal != null)
                    return _Journal.DocCode;
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns the same value as the explicit IDocBase.DocCode, but as a public non-persistent
        /// property that is hidden from both list and detail views.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        public string DocumentCode
        {
            get
            {
                if (_Journal != null)
                    return _Journal.DocCode;
                else
                    return null;
            }
        }

        Guid IBaseObject.Id
        {
            get { return Id; }
        }

        DateTime IDocDate.DocDate
        {
            get
            {
                if (_Journal != null)
                    return _Journal.DocDate;
                else
                    return DateTime.MinValue;
            }
            // The date is written through to the Journal, and with no Journal the assigned value
            // is dropped without error.
            set
            {
                if (_Journal != null)
                    _Journal.DocDate = value;
            }
        }

        Currencies IAccountDoc.Currency
        {
            get
            {
                if (_Journal != null)
                    return _Journal.Currency;
                else
                    return null;
            }
        }

        decimal IAccountDoc.CurrencyRate
        {
            get
            {
                // Without a Journal the rate is 0, not 1, so any amount multiplied by it comes out
                // as zero.
                if (_Journal != null)
                    return _Journal.CurrencyRate;
                else
                    return 0;
            }
        }

        bool IAccountDoc.IsCancelled
        {
            get
            {
                if (_Journal != null)
                    return _Journal.IsCancelled;
                else
                    return false;
            }
        }

        /// <summary>
        /// Every recovery reports itself as a "JV" journal, whatever its Journal holds.
        /// </summary>
        string IAccountDoc.JournalType
        {
            get
            {
                return "JV";
            }
        }


        TranxType IAccountDoc.TransactionType
        {
            get
            {
                return TranxType.GL;
            }
        }

        /// <summary>
        /// The header GL account is always null through this interface, and it is separate from the
        /// GLAccount and ToGLAccount properties declared above.
        /// </summary>
        GLAccount IAccountDoc.GLAccount
        {
            get
            {
                return null;
            }
        }

        string IDocBase.Description
        {
            get
            {
                if (_Journal != null)
                    return _Journal.Description;
                else
                    return null;
            }
        }

        string IReferenceSimple.ReferenceNo
        {
            get
            {
                if (_Journal != null)
                    return _Journal.DocCode;
                else
                    return null;
            }
        }

        Project IAccountDoc.Project
        {
            get
            {
                return null;
            }
        }

        Department IAccountDoc.Department
        {
            get
            {
                return null;
            }
        }

        CostCentre IAccountDoc.CostCentre
        {
            get
            {
                return null;
            }
        }

        decimal IAccountDoc.TotalAmount
        {
            get
            {
                return 0;
            }
        }

        decimal IAccountDoc.TotalAmountLocal
        {
            get
            {
                return 0;
            }
        }
        #endregion
        /// <summary>
        /// Returns the localised Cancelled caption only when a Journal exists and is cancelled, and
        /// an empty string in all other cases.
        /// </summary>
        public string GetObjectStatus()
        {
            if (_Journal != null && _Journal.IsCancelled)
                return CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            return string.Empty;
        }

        /// <summary>
        /// Always true, which marks every instance as a bad-debt recovery to code that checks
        /// IBadDebtRecovery.
        /// </summary>
        bool IBadDebtRecovery.IsBadDebtRecovery
        {
            get { return true; }
        }

        private DateTime _TaxDate;
        [NonPersistent]
        [Browsable(false)]
        DateTime ITaxDate.TaxDate
        {
            // Each read copies Journal.TaxDate into _TaxDate and returns it, so a value stored
            // through the setter is replaced on the next read. This getter reads Journal directly,
            // so Journal must be set before the tax date is read.
            get
            {
                return _TaxDate = Journal.TaxDate;
            }
            set
            {
                _TaxDate = value;
            }
        }


        /// <summary>
        /// The one-cent local rounding difference is always reported as zero.
        /// </summary>
        decimal IAccountDoc.TotalLocalOneCentsDiff => 0;
    }
}
