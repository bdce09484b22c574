/*
 * Stores one saved line of a revaluation run: a GL account's foreign balance, its local carrying
 * amount and rate, the revaluation rate, the revalued amount and the resulting adjustment. The
 * second constructor copies an ACRItem and derives RevaluateAmount and Adjustment. Currency is
 * read from the GL account rather than stored. Each detail belongs to one
 * AdvanceCurrencyRevaluation through the association behind the parent's RevaluationDetails
 * collection, and the parent's journal code reads Adjustment.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using PelriNo.Sys;
using DevExpress.Persistent.Validation;
using PelriNo.BO.GL;
using PelriNo.Attributes;
using PelriNo.Common;

namespace PelriNo.BO.AdvanceCurrency
{
    [Persistent("ACR_Detail")]
    [ProcessCurrentObject(false)]
    [SysaVelModule(ModuleValue.Currency)]
    public class AdvanceCurrencyRevaluationDetail : XPBaseObject
    {
        public AdvanceCurrencyRevaluationDetail(Session session) : base(session) { }
        /// <summary>
        /// Used by revaluation generation. The detail takes the account's session, so it lives in
        /// the same unit of work as the account.
        /// </summary>
        public AdvanceCurrencyRevaluationDetail(GLAccount glaccount, ACRItem doc, decimal revaluateRate) : base(glaccount.Session)
        {
            this.GLAccount = glaccount;
            this.DocType = doc.DocType;
            this.DocumentCode = doc.DocumentCode;
            this.DocumentDate = doc.DocumentDate;
            this.Outstanding = doc.Outstanding;
            this.OutstandingLocal = doc.OutstandingLocal;
            this.CurrencyRate = doc.CurrencyRate;
            this.RevaluateRate = revaluateRate;
            // The foreign outstanding amount is revalued at the new rate and rounded to 2 places,
            // with midpoints rounded away from zero. For example, 1000 × 4.25 gives 4250.00.
            this.RevaluateAmount = AdjustmentHelper.RoundUp(doc.Outstanding * revaluateRate, 2, MidpointRounding.AwayFromZero);
            // The sign depends on the account's SA type. Take an outstanding of 1000, a rate of
            // 4.25 and a local amount of 4200. For BAC or CAC accounts the adjustment is revalued
            // minus carrying, +50. For all other types it is carrying minus revalued, -50.
            if (glaccount.SACode == SAType.BAC || glaccount.SACode == SAType.CAC)
                this.Adjustment = this.RevaluateAmount - doc.OutstandingLocal;
            else
                this.Adjustment = doc.OutstandingLocal - this.RevaluateAmount;
        }

        private Guid _Id;

        [Key(true)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        private AdvanceCurrencyRevaluation _AdvanceCurrencyRevaluation;

        [Association("AdvanceCurrencyRevaluation-AdvanceCurrencyRevaluationDetails")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public AdvanceCurrencyRevaluation AdvanceCurrencyRevaluation
        {
            get { return _AdvanceCurrencyRevaluation; }
            set { SetPropertyValue<AdvanceCurrencyRevaluation>("AdvanceCurrencyRevaluation", ref _AdvanceCurrencyRevaluation, value); }
        }

        private GLAccount _GLAccount;
        [Persistent("GLAccountId")]
        public GLAccount GLAccount
        {
            get { return _GLAccount; }
            set { SetPropertyValue<GLAccount>("GLAccount", ref _GLAccount, value); }
        }

        private string _DocType;
        public string DocType
        {
            get { return _DocType; }
            set { SetPropertyValue("DocType", ref _DocType, value); }
        }

        private string _DocumentCode;
        public string DocumentCode
        {
            get { return _DocumentCode; }
            set { SetPropertyValue("DocumentCode", ref _DocumentCode, value); }
        }

        private DateTime _DocumentDate;
        public DateTime DocumentDate
        {
            get { return _DocumentDate; }
            set { SetPropertyValue("DocumentDate", ref _DocumentDate, value); }
        }

        private decimal _Outstanding;
        public decimal Outstanding
        {
            get { return _Outstanding; }
            set { SetPropertyValue("Outstanding", ref _Outstanding, value); }
        }

        /// <summary>
        /// Derived on each read and null when no account is set, so changing GLAccount changes the
        /// shown currency.
        /// </summary>
        [NonPersistent]
        public Maint.Currencies Currency
        {
            get { return GLAccount == null ? null : GLAccount.Currency; }
        }

        private decimal _CurrencyRate;
        public decimal CurrencyRate
        {
            get { return _CurrencyRate; }
            set { SetPropertyValue("CurrencyRate", ref _CurrencyRate, value); }
        }

        private decimal _OutstandingLocal;
        public decimal OutstandingLocal
        {
            get { return _OutstandingLocal; }
            set { SetPropertyValue("OutstandingLocal", ref _OutstandingLocal, value); }
        }

        private decimal _RevaluateRate;
        public decimal RevaluateRate
        {
            get { return _RevaluateRate; }
            set { SetPropertyValue("RevaluateRate", ref _RevaluateRate, value); }
        }

        private decimal _RevaluateAmount;
        public decimal RevaluateAmount
        {
            get { return _RevaluateAmount; }
            set { SetPropertyValue("RevaluateAmount", ref _RevaluateAmount, value); }
        }

        private decimal _Adjustment;
        public decimal Adjustment
        {
            get { return _Adjustment; }
            set { SetPropertyValue("Adjustment", ref _Adjustment, value); }
        }
    }
}
