/*
 * Stores one currency's forex gain and loss GL accounts in a row separate from the currency,
 * linked to it through the CurrencyId column. No association ties the two. Currencies finds this
 * row by query, creates it when either account is first assigned, and deletes it when the currency
 * is deleted.
 */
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
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    public class CurrencyLinks : XPBaseObject
    {
        public CurrencyLinks(Session session) : base(session) { }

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
        /// Plain reference without an association, so no collection on Currencies lists these rows;
        /// the Persistent attribute sets the column name.
        /// </summary>
        private Currencies fCurrency;
        [Persistent("CurrencyId")]
        public Currencies Currency
        {
            get
            {
                return fCurrency;
            }
            set
            {
                SetPropertyValue<Currencies>("Currency", ref fCurrency, value);
            }
        }

        private GLAccount fForexGainAccount;
        /// <summary>
        /// Explicit column names map each account property to its own Id column.
        /// </summary>
        [Persistent("ForexGainAccountId")]
        public GLAccount ForexGainAccount
        {
            get
            {
                return fForexGainAccount;
            }
            set
            {
                SetPropertyValue<GLAccount>("ForexGainAccount", ref fForexGainAccount, value);
            }
        }

        private GLAccount fForexLossAccount;
        [Persistent("ForexLossAccountId")]
        public GLAccount ForexLossAccount
        {
            get
            {
                return fForexLossAccount;
            }
            set
            {
                SetPropertyValue<GLAccount>("ForexLossAccount", ref fForexLossAccount, value);
            }
        }
    }
}
