/*
 * Stores one dated exchange rate between two Currencies records as an XPO persistent object. Each
 * property setter goes through SetPropertyValue, which records the change so the session can save
 * it. The class itself does no conversion or lookup.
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

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Dated conversion rate from one currency to another. No rules or validation are declared on
    /// it: the two currencies may be the same, and the rate may be zero.
    /// </summary>
    public class CurrencyExchangeRates : XPBaseObject
    {
        public CurrencyExchangeRates(Session session) : base(session) { }

        /// <summary>
        /// Adds nothing beyond the base initialization, so a new row starts with null currencies, a
        /// default RateDate and a Rate of zero.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private int fId;
        /// <summary>
        /// Key(true) lets the database generate the Id when the row is saved, so the Id stays zero
        /// until then.
        /// </summary>
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        /// <summary>
        /// Despite the Id suffix, this holds a Currencies reference, not a key value.
        /// </summary>
        private Currencies fFromCurrencyId;
        public Currencies FromCurrencyId
        {
            get
            {
                return fFromCurrencyId;
            }
            set
            {
                SetPropertyValue<Currencies>("FromCurrencyId", ref fFromCurrencyId, value);
            }
        }

        private Currencies fToCurrencyId;
        /// <summary>
        /// Holds the target Currencies reference, in the same form as FromCurrencyId.
        /// </summary>
        public Currencies ToCurrencyId
        {
            get
            {
                return fToCurrencyId;
            }
            set
            {
                SetPropertyValue<Currencies>("ToCurrencyId", ref fToCurrencyId, value);
            }
        }

        private DateTime fRateDate;
        /// <summary>
        /// Keeps whatever time part it is given; nothing here truncates it to a whole day.
        /// </summary>
        public DateTime RateDate
        {
            get
            {
                return fRateDate;
            }
            set
            {
                SetPropertyValue<DateTime>("RateDate", ref fRateDate, value);
            }
        }

        private Decimal fRate;
        /// <summary>
        /// Unlike the reverse rates on Currencies, no DbType is declared here, so the column uses
        /// the default decimal mapping.
        /// </summary>
        public Decimal Rate
        {
            get
            {
                return fRate;
            }
            set
            {
                SetPropertyValue<Decimal>("Rate", ref fRate, value);
            }
        }
    }
}
