/*
 * Defines the persistent currency record: default purchase and sales rates, optional reverse
 * (reciprocal) rates, dated rate periods, and the forex gain and loss accounts kept in a separate
 * CurrencyLinks row. A currency whose IsForeign is false is the local one. Lookups find it by that
 * flag, and the static rate getters return fixed values for it instead of reading rates. Assigning
 * a non-zero reverse rate overwrites the matching direct rate with its reciprocal, and switching
 * ReverseRate off zeroes every reverse rate on the currency and on its periods. The static getters
 * take a currency id and a document date, and resolve a rate from the period whose inclusive date
 * range contains that date.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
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
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
    [SysaVelModule(ModuleValue.Financials)]
    [NavigationItem("Maintenance")]
    [DisplayName("Currencies")]
    [ImageName("BO_Currency")]
    [DefaultProperty("CurrencyCode")]
    [FriendlyKeyProperty("CurrencyCode")]
    [DefaultClassOptions]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    [RuleObjectNotInUse("GLTransactions;CurrencyLinks")]
    public class Currencies : XPBaseObject, IMergable, IMergableValidation, INotifyMessage
    {
        /// <summary>
        /// Custom numeric format with three sections: positives display as 1,234.50, negatives in
        /// parentheses as (1,234.50), and zero as a single space.
        /// </summary>
        public const string CurrencyDefaultFomat = "#,0.00;(#,0.00); ";
        /// <summary>
        /// Standard numeric format with eight decimals, the same scale as the decimal(28,8)
        /// reverse-rate columns; 0.25 displays as 0.25000000.
        /// </summary>
        public const string CurrencyRateFormat = "N8";
        public Currencies(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Every newly created currency starts as foreign. The field is set directly, so no
            // change notification fires, and IsForeign cannot be edited in views because AllowEdit
            // is False.
            fIsForeign = true;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Only switching ReverseRate off does anything here; newValue is the new bool, and
            // switching it on leaves all rates as they are.
            if (propertyName == "ReverseRate")
            {
                if (!(Boolean)newValue)
                {
                    decimal zero;

                    zero = 0;
                    // Zeroing the reverse rates leaves the direct rates alone, because the
                    // reverse-rate setters only recompute for non-zero values. For example, a
                    // reverse rate of 4 had set DefaultPurchaseRate to 0.25, and it stays 0.25
                    // after this.
                    DefaultPurchaseReverseRate = zero;
                    DefaultSalesReverseRate = zero;

                    // The same zeroing is applied to every period in the aggregated collection;
                    // enumerating CurrencyRateByPeriods loads it if it is not yet loaded.
                    foreach (CurrencyRateByPeriod item in CurrencyRateByPeriods)
                    {
                        item.PurchaseReverseRate = item.SalesReverseRate = zero;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first currency with IsForeign false, or null when none exists; with several
        /// such rows, no ordering here decides which one comes back.
        /// </summary>
        public static Currencies GetLocalCurrency(Session session)
        {
            return session.FindObject<Currencies>(new BinaryOperator("IsForeign", false));
        }

        public static string GetLocalCurrencyCode(Session session)
        {
            // Same lookup as GetLocalCurrency but dereferenced at once, so a local currency must
            // exist before this is called.
            return session.FindObject<Currencies>(new BinaryOperator("IsForeign", false)).CurrencyCode;
        }

        public static Currencies GetLocalCurrency(IObjectSpace objectSpace)
        {
            // Object-space form of the same IsForeign = false lookup, for callers working through
            // XAF rather than a raw Session.
            return objectSpace.FindObject<Currencies>(new BinaryOperator("IsForeign", false));
        }

        private int fId;
        [Key(true)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        private String fCurrencyCode;
        /// <summary>
        /// Uniqueness is enforced twice: by the unique database index and by the validation rule,
        /// which can report a duplicate before the save reaches the database; the code holds at
        /// most 20 characters.
        /// </summary>
        [Indexed(Name = "UQ__Currenci__408426BF735B0927", Unique = true)]
        [RuleRequiredField()]
        [RuleUniqueValue()]
        [Size(20)]
        public String CurrencyCode
        {
            get { return fCurrencyCode; }
            set { SetPropertyValue<String>("CurrencyCode", ref fCurrencyCode, value); }
        }

        [Size(5)]
        [XafDisplayName("ISO Code")]
        public String ISOCurrencyCode
        {
            // Kept in XPO's own value store rather than a backing field; up to five characters.
            get { return GetPropertyValue<string>("ISOCurrencyCode"); }
            set { SetPropertyValue<string>("ISOCurrencyCode", value); }
        }
        private String fDescription;
        [RuleRequiredField()]
        [Size(100)]
        public String Description
        {
            get { return fDescription; }
            set { SetPropertyValue<String>("Description", ref fDescription, value); }
        }

        private String fDescription2;
        [VisibleInListView(false)]
        [Size(100)]
        public String Description2
        {
            get { return fDescription2; }
            set { SetPropertyValue<String>("Description2", ref fDescription2, value); }
        }


        private String fCentFormat;
        [Size(100)]
        public String CentFormat
        {
            get { return fCentFormat; }
            set { SetPropertyValue<String>("CentFormat", ref fCentFormat, value); }
        }

        private String fSign;
        [Size(5)]
        public String Sign
        {
            get { return fSign; }
            set { SetPropertyValue<String>("Sign", ref fSign, value); }
        }

        /// <summary>
        /// Direct purchase rate. It is hidden for the local currency and read-only while
        /// ReverseRate is on, because it is then derived from DefaultPurchaseReverseRate;
        /// validation requires a value above zero.
        /// </summary>
        private decimal fDefaultPurchaseRate;
        [VisibleInListView(false)]
        [Appearance("DefaultPurchaseRate_LocalCurrency", Criteria = "IsForeign = False", Visibility = ViewItemVisibility.Hide)]
        [Appearance("DefaultPurchaseRate_IsReverseRate", Criteria = "ReverseRate = True", Enabled = false)]
        [RuleValueComparison(ValueComparisonType.GreaterThan, 0)]
        public decimal DefaultPurchaseRate
        {
            get { return fDefaultPurchaseRate; }
            set { SetPropertyValue<decimal>("DefaultPurchaseRate", ref fDefaultPurchaseRate, value); }
        }


        /// <summary>
        /// Sales counterpart of DefaultPurchaseRate, with the same hiding, read-only and
        /// greater-than-zero rules.
        /// </summary>
        private decimal fDefaultSalesRate;
        [VisibleInListView(false)]
        [Appearance("DefaultSalesRate_LocalCurrency", Criteria = "IsForeign = False", Visibility = ViewItemVisibility.Hide)]
        [Appearance("DefaultSalesRate_IsReverseRate", Criteria = "ReverseRate = True", Enabled = false)]
        [RuleValueComparison(ValueComparisonType.GreaterThan, 0)]
        public decimal DefaultSalesRate
        {
            get { return fDefaultSalesRate; }
            set { SetPropertyValue<decimal>("DefaultSalesRate", ref fDefaultSalesRate, value); }
        }

        /// <summary>
        /// Reverse purchase rate stored with eight decimals; it must be above zero only while
        /// ReverseRate is on, and it is hidden otherwise.
        /// </summary>
        private decimal fDefaultPurchaseReverseRate;
        [VisibleInListView(false)]
        [RuleValueComparison(ValueComparisonType.GreaterThan, 0, TargetCriteria = "ReverseRate = True")]
        [DbType("decimal(28,8)")]
        [Appearance("DefaultPurchaseReverseRate_IsReverseRate", Criteria = "ReverseRate = False", Visibility = ViewItemVisibility.Hide)]
        public decimal DefaultPurchaseReverseRate
        {
            get { return fDefaultPurchaseReverseRate; }
            set
            {
                SetPropertyValue<decimal>("DefaultPurchaseReverseRate", ref fDefaultPurchaseReverseRate, value);
                // The reciprocal replaces the direct rate, so a reverse rate of 4 sets
                // DefaultPurchaseRate to 0.25. Zero is skipped to avoid dividing by zero, which
                // leaves the direct rate unchanged.
                if (value != 0M) DefaultPurchaseRate = 1 / value;
            }
        }

        private decimal fDefaultSalesReverseRate;
        [VisibleInListView(false)]
        [RuleValueComparison(ValueComparisonType.GreaterThan, 0, TargetCriteria = "ReverseRate = True")]
        [DbType("decimal(28,8)")]
        [Appearance("DefaultSalesReverseRate_IsReverseRate", Criteria = "ReverseRate = False", Visibility = ViewItemVisibility.Hide)]
        public decimal DefaultSalesReverseRate
        {
            get { return fDefaultSalesReverseRate; }
            set
            {
                SetPropertyValue<decimal>("DefaultSalesReverseRate", ref fDefaultSalesReverseRate, value);
                // Same reciprocal step for sales: a reverse rate of 8 gives a DefaultSalesRate of
                // 0.125, and zero leaves DefaultSalesRate as it was.
                if (value != 0M) DefaultSalesRate = 1 / value;
            }
        }
        private bool fIsForeign;
        [XafDisplayName("Foreign")]
        [ModelDefault("AllowEdit", "False")]
        [Appearance("IsForeign_LocalCurrency", Criteria = "IsForeign = False", Visibility = ViewItemVisibility.Hide)]
        public bool IsForeign
        {
            get { return fIsForeign; }
            set { SetPropertyValue<bool>("IsForeign", ref fIsForeign, value); }
        }

        private bool fReverseRate;
        /// <summary>
        /// ImmediatePostData makes the editor post each change at once, so OnChanged and the
        /// appearance rules that depend on ReverseRate react while the view is open.
        /// </summary>
        [XafDisplayName("Reverse Rate")]
        [Appearance("ReverseRate_LocalCurrency", Criteria = "IsForeign = False", Visibility = ViewItemVisibility.Hide)]
        [ImmediatePostData()]
        public bool ReverseRate
        {
            get { return fReverseRate; }
            set { SetPropertyValue<bool>("ReverseRate", ref fReverseRate, value); }
        }

        /// <summary>
        /// Reset in OnLoaded; the CurrencyLink getter checks it together with _CurrencyLink before
        /// it queries.
        /// </summary>
        private bool _IsCurrencyLinkLoaded = false;

        /// <summary>
        /// Cached CurrencyLinks row for this currency, filled by the CurrencyLink getter or created
        /// by EnsureCurrencyLink.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        private CurrencyLinks _CurrencyLink;

        /// <summary>
        /// Pass-through to CurrencyLink.ForexGainAccount and not stored on the currency row. It is
        /// required only for foreign currencies and hidden for the local one, and the data source
        /// criteria limit the choices to active accounts that are not sub-accounts.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [Appearance("ForexGainAccount_LocalCurrency", Criteria = "IsForeign = False", Visibility = ViewItemVisibility.Hide)]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [RuleRequiredField(TargetCriteria = "IsForeign")]
        public GLAccount ForexGainAccount
        {
            get
            {
                // Reading never creates a link, so a currency without one shows no account.
                return CurrencyLink == null ? null : CurrencyLink.ForexGainAccount;
            }
            set
            {
                // The first assignment creates the link row to hold the account, and later
                // assignments reuse that row.
                EnsureCurrencyLink();
                CurrencyLink.ForexGainAccount = value;
            }
        }

        /// <summary>
        /// Loss-account twin of ForexGainAccount, with the same rules and the same creation of the
        /// link on first assignment.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [Appearance("ForexLossAccount_LocalCurrency", Criteria = "IsForeign = False", Visibility = ViewItemVisibility.Hide)]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [RuleRequiredField(TargetCriteria = "IsForeign")]
        public GLAccount ForexLossAccount
        {
            get
            {
                return CurrencyLink == null ? null : CurrencyLink.ForexLossAccount;
            }
            set
            {
                EnsureCurrencyLink();
                CurrencyLink.ForexLossAccount = value;
            }
        }
        [Aggregated]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public CurrencyLinks CurrencyLink
        {
            get
            {
                // Looked up by matching CurrencyLinks.Currency to this object; once a link has
                // been found or created, the cached instance is returned without another query.
                if (_CurrencyLink == null && !_IsCurrencyLinkLoaded)
                    _CurrencyLink = Session.FindObject<CurrencyLinks>(new BinaryOperator("Currency", this));
                return _CurrencyLink;
            }
        }



        [Association("CurrencyRateByPeriodReferencesCurrencies", typeof(CurrencyRateByPeriod)), Aggregated]
        [Appearance("CurrencyRateByPeriods_LocalCurrency", Criteria = "IsForeign = False", Visibility = ViewItemVisibility.Hide)]
        public XPCollection<CurrencyRateByPeriod> CurrencyRateByPeriods
        {
            // Aggregated, so the periods belong to this currency and are deleted with it; the
            // association name pairs this collection with CurrencyRateByPeriod.CurrencyId.
            get { return GetCollection<CurrencyRateByPeriod>("CurrencyRateByPeriods"); }
        }

        protected override void OnLoaded()
        {
            // Clears the link flag each time the object is loaded, before the base handler runs.
            _IsCurrencyLinkLoaded = false;
            base.OnLoaded();
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();

            // The link row is not tied by an association, so it is found by query and deleted here
            // explicitly.
            var currLink = Session.FindObject<CurrencyLinks>(new BinaryOperator("Currency", this));
            if (currLink != null) currLink.Delete();
        }

        private void EnsureCurrencyLink()
        {
            // The new link is stored in the field directly, so the CurrencyLink getter returns it
            // before it is saved instead of querying again.
            if (CurrencyLink == null)
                _CurrencyLink = new CurrencyLinks(Session) { Currency = this };
        }

        public static GLAccount GetForeignLossAccount(Session session, int currencyId)
        {
            // Queries CurrencyLinks by currency id and projects the loss account; the result is
            // null when the currency has no link or the link has no account.
            var foreignLossAccounts = session.Query<CurrencyLinks>()
               .Where(o => o.Currency.Id == currencyId)
               .Select(o => o.ForexLossAccount)
               .FirstOrDefault();

            return foreignLossAccounts;
        }

        public static GLAccount GetForeignGainAccount(Session session, int currencyId)
        {
            // Gain-account version of the same query, with the same null result.
            var foreignGainAccount = session.Query<CurrencyLinks>()
              .Where(o => o.Currency.Id == currencyId)
              .Select(o => o.ForexGainAccount)
              .FirstOrDefault();

            return foreignGainAccount;
        }

        public static decimal GetPurchaseCurrencyRateByPeriod(Session session, int currencyId, DateTime DocDate)
        {
            // A currency must exist for the id, and its IsForeign flag decides which path is
            // taken.
            var currency = session.GetObjectByKey<Currencies>(currencyId);
            // The local currency converts at 1. A date before year 1800, such as
            // default(DateTime), uses the currency's default rate. Otherwise the rate comes from
            // the period whose DateFrom and DateTo both bound the date, inclusive.
            if (!currency.IsForeign) return 1;
            else if (DocDate.Year < 1800)
            {
                return currency.DefaultPurchaseRate;
            }
            else
            {
                // The comparisons include the time of day: a period ending 31 Jan 00:00 matches a
                // DocDate of 31 Jan 00:00 but not 31 Jan 14:00. With no matching period the
                // projected decimal defaults to 0, and with overlapping periods no ordering picks
                // one.
                var PurchaseRate = session.Query<CurrencyRateByPeriod>()
               .Where(o => o.CurrencyId.Id == currencyId
               && o.DateFrom <= DocDate && o.DateTo >= DocDate)
               .Select(o => o.PurchaseRate)
               .FirstOrDefault();

                return PurchaseRate;
            }
        }

        public static decimal GetSalesCurrencyRateByPeriod(Session session, int currencyId, DateTime DocDate)
        {
            var currency = session.GetObjectByKey<Currencies>(currencyId);
            // Same three paths as the purchase version, reading DefaultSalesRate and the period's
            // SalesRate; a date no period covers gives 0.
            if (!currency.IsForeign) return 1;
            else if (DocDate.Year < 1800)
            {
                return currency.DefaultSalesRate;
            }
            else
            {
                var SalesRate = session.Query<CurrencyRateByPeriod>()
               .Where(o => o.CurrencyId.Id == currencyId
               && o.DateFrom <= DocDate && o.DateTo >= DocDate)
               .Select(o => o.SalesRate)
               .FirstOrDefault();

                return SalesRate;
            }
        }

        public static decimal GetPurchaseCurrencyReverseRateByPeriod(Session session, int currencyId, DateTime DocDate)
        {
            var currency = session.GetObjectByKey<Currencies>(currencyId);
            // Unlike the direct-rate getters, both the local currency and dates before 1800 give 0
            // here, not 1 or a default.
            if (!currency.IsForeign) return 0.00000000M;
            else if (DocDate.Year < 1800)
            {
                return 0.00000000M;
            }
            else
            {
                var CurrencyRateByPeriod = session.Query<CurrencyRateByPeriod>()
                  .Where(o => o.CurrencyId.Id == currencyId
                  && o.DateFrom <= DocDate && o.DateTo >= DocDate).FirstOrDefault();

                // When no period covers the date, the currency's default reverse rate is used
                // instead of 0; for example, a default of 4 with no period gives 4.
                decimal rate = currency.DefaultPurchaseReverseRate;
                if (CurrencyRateByPeriod != null) rate = CurrencyRateByPeriod.PurchaseReverseRate;

                return rate;
            }
        }

        public static decimal GetSalesCurrencyReverseRateByPeriod(Session session, int currencyId, DateTime DocDate)
        {
            var currency = session.GetObjectByKey<Currencies>(currencyId);
            // Sales twin of the purchase reverse lookup. It gives 0 for the local currency or
            // early dates, and otherwise the covering period's SalesReverseRate, falling back to
            // DefaultSalesReverseRate.
            if (!currency.IsForeign) return 0.00000000M;
            else if (DocDate.Year < 1800)
            {
                return 0.00000000M;
            }
            else
            {
                var CurrencyRateByPeriod = session.Query<CurrencyRateByPeriod>()
                  .Where(o => o.CurrencyId.Id == currencyId
                  && o.DateFrom <= DocDate && o.DateTo >= DocDate).FirstOrDefault();

                decimal rate = currency.DefaultSalesReverseRate;

                if (CurrencyRateByPeriod != null) rate = CurrencyRateByPeriod.SalesReverseRate;
                return rate;
            }
        }

        public override string ToString()
        {
            // The currency code serves as the object's display text.
            return this.CurrencyCode;
        }

        #region IMergable

        /// <summary>
        /// Merge support identifies the currency by its code and names it by its description.
        /// </summary>
        string IMergable.Code
        {
            get { return CurrencyCode; }
        }

        string IMergable.Name
        {
            get { return Description; }
        }

        /// <summary>
        /// Transient message text that is never persisted; it is hidden in both views and styled
        /// red and bold wherever it is shown.
        /// </summary>
        private string _Message;
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false), VisibleInListView(false), Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
            }
        }

        void IMergableValidation.ValidateMerge(IMergable mergeTo)
        {
            // Only the local currency is refused; mergeTo is not examined, so any foreign currency
            // passes.
            if (!IsForeign)
            {
                throw new UserFriendlyException("Local currency is not allowed to be removed!");
            }
        }
        #endregion
    }
}
