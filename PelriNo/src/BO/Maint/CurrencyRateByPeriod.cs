/*
 * Holds one dated rate entry for a currency: purchase and sales rates plus their reverse forms,
 * valid from DateFrom to DateTo inclusive. Entries belong to the currency's aggregated
 * CurrencyRateByPeriods collection, and the static getters in Currencies pick the entry whose
 * range contains a document date. As on the currency, assigning a non-zero reverse rate overwrites
 * the direct rate with its reciprocal, and the direct rates are read-only in views while the
 * currency uses reverse rates.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using PelriNo.Sys.Security;

namespace PelriNo.BO.Maint
{
    [ProcessCurrentObject(false)]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    public class CurrencyRateByPeriod : XPBaseObject, IPosition
    {
        public CurrencyRateByPeriod(Session session) : base(session) { }

        /// <summary>
        /// The key is left unset, so the database generates it when the row is saved.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private int fId;
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        /// <summary>
        /// Despite its name, this holds the Currencies object, not a number, and queries reach the
        /// key as CurrencyId.Id. The association name pairs it with
        /// Currencies.CurrencyRateByPeriods.
        /// </summary>
        private Currencies fCurrencyId;
        [Association(@"CurrencyRateByPeriodReferencesCurrencies")]
        public Currencies CurrencyId
        {
            get
            {
                return fCurrencyId;
            }
            set
            {
                SetPropertyValue<Currencies>("CurrencyId", ref fCurrencyId, value);
            }
        }

        /// <summary>
        /// Inclusive lower bound checked by the Currencies getters; validation requires it.
        /// </summary>
        private DateTime fDateFrom;
        [RuleRequiredField()]
        public DateTime DateFrom
        {
            get
            {
                return fDateFrom;
            }
            set
            {
                SetPropertyValue<DateTime>("DateFrom", ref fDateFrom, value);
            }
        }

        /// <summary>
        /// Inclusive upper bound, not required. If left at default(DateTime), which is year 1, it
        /// is earlier than any later document date, so the period never matches a lookup.
        /// </summary>
        private DateTime fDateTo;
        public DateTime DateTo
        {
            get
            {
                return fDateTo;
            }
            set
            {
                SetPropertyValue<DateTime>("DateTo", ref fDateTo, value);
            }
        }

        /// <summary>
        /// Shown and edited with eight decimals, and disabled while the owning currency uses
        /// reverse rates, since it is then derived.
        /// </summary>
        private decimal fPurchaseRate;
        [ModelDefault("DisplayFormat", "{0:n8}")]
        [ModelDefault("EditMask", "n8")]
        [Appearance("PurchaseRate_IsReverseRate", Criteria = "CurrencyId.ReverseRate = True", Enabled = false)]
        public decimal PurchaseRate
        {
            get { return fPurchaseRate; }
            set { SetPropertyValue<decimal>("PurchaseRate", ref fPurchaseRate, value); }
        }

        private decimal fSalesRate;
        [ModelDefault("DisplayFormat", "{0:n8}")]
        [ModelDefault("EditMask", "n8")]
        [Appearance("SalesRate_IsReverseRate", Criteria = "CurrencyId.ReverseRate = True", Enabled = false)]
        public decimal SalesRate
        {
            get { return fSalesRate; }
            set { SetPropertyValue<decimal>("SalesRate", ref fSalesRate, value); }
        }

        /// <summary>
        /// Eight-decimal column, shown only while the owning currency has ReverseRate on.
        /// </summary>
        private decimal fPurchaseReverseRate;
        [ModelDefault("DisplayFormat", "{0:n8}")]
        [ModelDefault("EditMask", "n8")]
        [DbType("decimal(28,8)")]
        [Appearance("PurchaseReverseRate_HideReverseRate", Criteria = "CurrencyId.ReverseRate = False", Visibility = ViewItemVisibility.Hide)]
        [Appearance("PurchaseReverseRate_ShowReverseRate", Criteria = "CurrencyId.ReverseRate = True", Visibility = ViewItemVisibility.Show)]
        public decimal PurchaseReverseRate
        {
            get { return fPurchaseReverseRate; }
            set
            {
                SetPropertyValue<decimal>("PurchaseReverseRate", ref fPurchaseReverseRate, value);
                // Reciprocal step: 2 gives a PurchaseRate of 0.5, and 3 gives one that displays as
                // 0.33333333. Zero leaves PurchaseRate unchanged.
                if (value != 0M) PurchaseRate = 1 / value;
            }
        }

        private decimal fSalesReverseRate;
        [ModelDefault("DisplayFormat", "{0:n8}")]
        [ModelDefault("EditMask", "n8")]
        [DbType("decimal(28,8)")]
        [Appearance("SalesReverseRate_HideReverseRate", Criteria = "CurrencyId.ReverseRate = False", Visibility = ViewItemVisibility.Hide)]
        [Appearance("SalesReverseRate_ShowReverseRate", Criteria = "CurrencyId.ReverseRate = True", Visibility = ViewItemVisibility.Show)]
        public decimal SalesReverseRate
        {
            get { return fSalesReverseRate; }
            set
            {
                SetPropertyValue<decimal>("SalesReverseRate", ref fSalesReverseRate, value);
                // Same step for sales; assigning 0, as Currencies.OnChanged does, keeps the last
                // derived SalesRate.
                if (value != 0M) SalesRate = 1 / value;
            }
        }

        /// <summary>
        /// Position value hidden from both views, so only code sets it.
        /// </summary>
        private int _Pos;
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos
        {
            get { return _Pos; }
            set
            {
                SetPropertyValue("Pos", ref _Pos, value);
            }
        }
    }
}
