/*
 * Holds one row of finance charge figures for a debtor: the debtor and its name, the last late
 * payment charges, the overdue balance, the charge, and a Proceed flag. The class is
 * non-persistent, so its instances exist only in memory under a Guid key. Every other shown
 * property is marked not editable in the UI, which leaves Proceed as the one the user can change.
 * Currency, CurrencyRate and ChargeLocal are worked out again on each read from Debtor, so they
 * always follow whichever debtor is set.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base.General;
using PelriNo.Sys;
using PelriNo.BO.Maint;
using PelriNo.Attributes;
using DevExpress.Xpo.DB;

namespace PelriNo.BO.AR
{
    [SysaVelModule(ModuleValue.ReceivableManagement)]
    [NonPersistent, ProcessCurrentObject(false)]
    public class FinanceChargeDetail : XPBaseObject
    {
        public FinanceChargeDetail(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Guid key, marked as a key with auto-generation and hidden from list, detail and lookup
        /// views.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        [DevExpress.Xpo.Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public Debtors Debtor
        {
            get { return _Debtor; }
            set { SetPropertyValue(nameof(Debtor), ref _Debtor, value); }
        }

        [XafDisplayName("Name")]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public string DebtorName
        {
            get { return _DebtorName; }
            set { SetPropertyValue(nameof(DebtorName), ref _DebtorName, value); }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public Currencies Currency => Debtor?.Currency;

        /// <summary>
        /// Falls back to 1 when there is no debtor or the debtor has no currency, so ChargeLocal
        /// then equals Charge.
        /// </summary>
        [XafDisplayName("Exch. Rate")]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public decimal CurrencyRate => (Currency != null) ? Currency.DefaultSalesRate : 1;

        [XafDisplayName("Last L.P.C.")]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public decimal LastLatePaymentCharges
        {
            get { return _LastLatePaymentCharges; }
            set { SetPropertyValue(nameof(LastLatePaymentCharges), ref _LastLatePaymentCharges, value); }
        }

        [XafDisplayName("Overdue Bal.")]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public decimal OverdueBalance
        {
            get { return _OverdueBalance; }
            set { SetPropertyValue(nameof(OverdueBalance), ref _OverdueBalance, value); }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public decimal Charge
        {
            get { return _Charge; }
            set { SetPropertyValue(nameof(Charge), ref _Charge, value); }
        }

        /// <summary>
        /// Charge converted with the currency's DefaultSalesRate. A Charge of 50 at a rate of 3.5
        /// gives 175; with no currency the rate is 1 and the result stays 50.
        /// </summary>
        [XafDisplayName("Charge(Local)")]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public decimal ChargeLocal => Charge * CurrencyRate;

        /// <summary>
        /// A plain auto-property, so unlike the other members a change to it does not pass through
        /// SetPropertyValue.
        /// </summary>
        [ImmediatePostData]
        public bool Proceed { get; set; }

        #region Declarations
        private Guid fId;
        private Debtors _Debtor;
        private string _DebtorName;
        private decimal _LastLatePaymentCharges;        
        private decimal _OverdueBalance;
        private decimal _Charge;
        #endregion
    }
}
