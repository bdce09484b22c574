/*
 * Stores an XPO record of bad-debt relief that ties a Journal to a from-account, a to-account, a
 * tax code and aggregated detail lines, and presents it as an account document, a taxable-dated
 * item and a bad debt. Most interface members read through to the linked Journal and return type
 * defaults when no Journal is set. The totals always return zero, and Project, Department,
 * CostCentre and the interface GLAccount always return null. Company is looked up lazily from the
 * from-account's subsidiary-ledger type. ReliefDetails is a plain holder with no persistence.
 */
using System;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.AR;
using PelriNo.BO.AP;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Common;
using Xpand.Persistent.Base.General;
using PelriNo.BO.Others;
using PelriNo.Interfaces;
using DevExpress.Persistent.BaseImpl;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// In-memory holder pairing an account document and one of its taxable items with the amount
    /// still outstanding on that item.
    /// </summary>
    class ReliefDetails
    {
        public IAccountDoc Doc { get; set; }
        public ITaxableAccountDetailItem Item { get; set; }
        public decimal Outstanding { get; set; }
    }
    
    /// <summary>
    /// Views built from the application model open these records read-only by default.
    /// </summary>
    [ModelDefault("AllowEdit", "False")]
    public class BadDebtRelief : XPBaseObject, ITaxDate, IAccountDoc, IBadDebt
    {
        private Journal _Journal;
        private GLAccount _FromGLAccount;
        private Guid _Id;
        /// <summary>
        /// Derived from the Journal's document date and never stored; an unlinked record reports
        /// DateTime.MinValue.
        /// </summary>
        [NonPersistent]
        public DateTime ReliefDate { get { return this.Journal == null ? DateTime.MinValue : this.Journal.DocDate; } }
        private ICompany _Company;
        private GLAccount _ToGLAccount;
        private TaxCodes _TaxCode;
        public BadDebtRelief(Session sesison) : base(sesison) {}
        /// <summary>
        /// Key(true) makes XPO generate the Guid when the object is first saved, so callers need
        /// not assign Id.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                SetPropertyValue("Id", ref _Id, value);
            }
        }
        /// <summary>
        /// One side of a Journal association, stored in the JournalId column; most document fields
        /// below read from this Journal.
        /// </summary>
        [Association("BadDebtReliefReferencesJournals"), Persistent("JournalId")]
        public Journal Journal
        {
            get
            {
                return _Journal;
            }
            set
            {
                SetPropertyValue<Journal>
                    ("Journal", ref _Journal, value);
            }
        }
        /// <summary>
        /// Backed by _FromGLAccount and shown as "From Account"; its SACode decides both Company
        /// lookup and the DRCR side.
        /// </summary>
        [Persistent("GLAccountId"), XafDisplayName("From Account")]
        public GLAccount GLAccount
        {
            get
            {
                return _FromGLAccount;
            }
            set
            {
                SetPropertyValue<GLAccount>("GLAccount", ref _FromGLAccount, value);
            }
        }
        [NonPersistent]
        public ICompany Company
        {
            get
            {
                // Lookups are skipped while XPO is loading or saving so that reading this property
                // during persistence does not start queries.
                if (!IsSaving && !IsLoading)
                {
                    if (this.GLAccount != null)
                    {
                        // Once found, the company is cached in _Company; a failed lookup leaves it
                        // null, so the next read searches again.
                        if (_Company == null)
                        {
                            // The company is matched by CompanyCode equal to the account's
                            // GLAccountCode: an AR account finds a Debtors record, an AP account a
                            // Creditors record, and any other SACode leaves Company null.
                            if (this.GLAccount.SACode == SAType.AR)
                                _Company = Session.FindObject<Debtors>(new BinaryOperator("CompanyCode", this.GLAccount.GLAccountCode));

                            else if (this.GLAccount.SACode == SAType.AP)
                                _Company = Session.FindObject<Creditors>(new BinaryOperator("CompanyCode", this.GLAccount.GLAccountCode));
                        }
                    }
                }
                return _Company;
            }
        }
        [Persistent("ToGLAccountId")]
        public GLAccount ToGLAccount
        {
            get
            {
                return _ToGLAccount;
            }
            set
            {
                SetPropertyValue("ToGLAccount", ref _ToGLAccount, value);
            }
        }
        [Persistent("TaxCodeId")]
        public TaxCodes TaxCode
        {
            get
            {
                return _TaxCode;
            }
            set
            {
                SetPropertyValue("TaxCode", ref _TaxCode, value);
            }
        }
        /// <summary>
        /// Aggregated makes the detail lines part of this object, so they are deleted along with
        /// it.
        /// </summary>
        [Association("BadDebtRelief-BadDebtReliefDetails"), Aggregated]
        public XPCollection<BadDebtReliefDetail> BadDebtReliefDetails
        {
            get
            {
                return GetCollection<BadDebtReliefDetail>("BadDebtReliefDetails");
            }
        }

        #region IAccountdoc
        DRCR IAccountDoc.DRCR
        {
            // An AP from-account gives DR; an AR account, any other type or no account at all
            // gives CR.
            get { if (GLAccount != null && GLAccount.SACode == SAType.AP) return DRCR.DR; else return DRCR.CR; }
        }
        string IDocBase.DocCode
        {
            get { if (_Journal != null) return _Journal.DocCode; else return default(string); }
        }

        string IDocBase.Description
        {
            get { if (_Journal != null) return _Journal.Description; else return default(string); }
        }

        /// <summary>
        /// The reference number is the Journal's DocCode, so it always equals DocCode and
        /// DocumentCode.
        /// </summary>
        string IReferenceSimple.ReferenceNo
        {
            get { if (_Journal != null) return _Journal.DocCode; else return default(string); }
        }

        Project IAccountDoc.Project
        {
            get { return default(Project); }
        }

        Department IAccountDoc.Department
        {
            get { return null; }
        }

        CostCentre IAccountDoc.CostCentre
        {
            get { return null; }
        }

        DateTime IDocDate.DocDate
        {
            get
            {
                if (_Journal != null) return _Journal.DocDate;
                return DateTime.MinValue;
            }
            // Writes through to the Journal's date; with no Journal the assignment is dropped.
            set
            {
                if (_Journal != null)
                    _Journal.DocDate = value;
            }
        }
        [VisibleInListView(false), VisibleInDetailView(false), NonPersistent] 
        public string DocumentCode {
            get { if (_Journal != null) return _Journal.DocCode; else return default(string); }
        }

        Currencies IAccountDoc.Currency
        {
            get
            {
                if (_Journal != null)
                    return _Journal.Currency;
                return default(Currencies);
            }

        }

        Decimal IAccountDoc.CurrencyRate
        {
            get
            {
                if (_Journal != null)
                    return _Journal.CurrencyRate;
                return default(Decimal);
            }
        }

        decimal IAccountDoc.TotalAmount
        {
            get { return default(decimal); }
        }

        decimal IAccountDoc.TotalAmountLocal
        {
            get { return default(decimal); }
        }

        bool IAccountDoc.IsCancelled
        {
            get
            {
                if (_Journal != null)
                    return _Journal.IsCancelled;

                return default(bool);
            }
        }

        /// <summary>
        /// Always reported as a journal voucher ("JV") of GL transaction type, whatever the
        /// from-account is.
        /// </summary>
        string IAccountDoc.JournalType { get { return "JV"; } }

        TranxType IAccountDoc.TransactionType { get { return TranxType.GL; } }
        GLAccount IAccountDoc.GLAccount { get { return null; } }

        bool IBadDebt.IsBadDebt { get { return true; } }

        [NonPersistent, Browsable(false)]
        DateTime ITaxDate.TaxDate { get { return _TaxDate = Journal.TaxDate; } set { _TaxDate = value; } }
        DateTime _TaxDate;
        decimal IAccountDoc.TotalLocalOneCentsDiff { get { return default(decimal); } }
        /// <summary>
        /// Held only in memory and hidden from views; it is neither saved nor derived from the
        /// Journal.
        /// </summary>
        DateTime _AsOfDate;
        [VisibleInListView(false), VisibleInDetailView(false), NonPersistent]
        public DateTime AsOfDate { get { return _AsOfDate; } set { _AsOfDate = value; } }
        #endregion
    }
}
