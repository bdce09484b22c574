/*
 * Stores one opening balance row per GL account in the GLOpeningBalances table, with amounts
 * entered in a transaction currency and converted to local amounts. OnChanged keeps each row
 * one-sided: entering a debit clears the credit, and a negative entry moves to the opposite side
 * as a positive amount. Changing the currency resets the rate. DebitLocal and CreditLocal
 * recompute from the foreign amount and rate on each read outside loading and saving, so the
 * stored Debit and Credit columns hold whatever was last computed. The IAccountDetailItem members
 * return fixed values rather than this row's amounts.
 */
using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GL
{
    [DisplayName("Opening Balance")]
    [SysaVelStarterPackModule(""), SysaVelModule(ModuleValue.Finance), ImageName("BO_OpeningBalance")]
    [NavigationItem("GL"), Persistent("GLOpeningBalances")]
    public class GLOpeningBalance : XPBaseObject, IAccountDetailItem
    {
        #region Fields
        private Guid fId;
        private GLAccount fGLAccount;
        private DateTime fOpeningBalanceDate;
        private int fAccountingMonth, fAccountingYear;
        private Project fProject;
        private Department fDepartment;
        private Currencies fCurrency;
        private decimal fDebitForeign;
        private decimal fCreditForeign;
        /// <summary>
        /// fDebit and fCredit back DebitLocal and CreditLocal and map to the Debit and Credit
        /// columns.
        /// </summary>
        private decimal fCurrencyRate, fDebit, fCredit;
        private CostCentre fCostCentre;
        #endregion

        #region Constructor
        public GLOpeningBalance(Session session) : base(session) { }
        #endregion

        #region Methods & Functions
        /// <summary>
        /// Runs only for newly created objects, so loaded rows keep their stored Id and rate. A new
        /// row gets a fresh Guid and a rate of 1, which makes local amounts equal foreign amounts
        /// until the rate or currency changes.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
            CurrencyRate = 1;
        }

        protected override void OnChanged(string propName, object oldValue, object newValue)
        {
            // Example: setting DebitForeign to -250 sets CreditForeign to 250, whose own
            // notification clears DebitForeign. The following assignment writes 0 again, and a
            // zero value triggers neither branch, so the nested calls stop.
            if (propName == "DebitForeign")
            {
                if (DebitForeign > 0)
                    CreditForeign = 0;
                else
                    if (DebitForeign < 0)
                {
                    CreditForeign = -DebitForeign;
                    DebitForeign = 0;
                }
            }
            else
                if (propName == "CreditForeign")
            {
                // Mirrors the debit case: a positive credit clears the debit, and a negative
                // credit moves across as a positive debit.
                if (CreditForeign > 0)
                    DebitForeign = 0;
                else
                if (CreditForeign < 0)
                {
                    DebitForeign = -CreditForeign;
                    CreditForeign = 0;
                }
            }
            else
                 if (propName == "Currency")
            {
                // With no currency the rate falls back to 1; otherwise the currency's
                // DefaultSalesRate replaces any rate already entered.
                CurrencyRate = Currency == null ? 1 : Currency.DefaultSalesRate;
            }
            // The base notification runs after the adjustments, so by the time listeners hear of
            // this property's change, the opposite side has already been updated.
            base.OnChanged(propName, oldValue, newValue);
        }
        #endregion

        #region Persistent Properties
        [Key(true), Browsable(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        [ModelDefault("AllowEdit", "False"), XafDisplayName("Account")]
        [Persistent("GLAccountId")]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue(nameof(GLAccount), ref fGLAccount, value); }
        }

        [VisibleInDetailView(false), ModelDefault("AllowEdit", "False")]
        public DateTime OpeningBalanceDate
        {
            get { return fOpeningBalanceDate; }
            set { SetPropertyValue(nameof(OpeningBalanceDate), ref fOpeningBalanceDate, value); }
        }

        [VisibleInDetailView(false), ModelDefault("AllowEdit", "False")]
        public int AccountingMonth
        {
            get { return fAccountingMonth; }
            set { SetPropertyValue(nameof(AccountingMonth), ref fAccountingMonth, value); }
        }

        [VisibleInDetailView(false), ModelDefault("AllowEdit", "False")]
        public int AccountingYear
        {
            get { return fAccountingYear; }
            set { SetPropertyValue(nameof(AccountingYear), ref fAccountingYear, value); }
        }

        [VisibleInDetailView(false), ModelDefault("AllowEdit", "False"), DataSourceCriteria("IsActive = True")]
        [Persistent("ProjectId")]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue(nameof(Project), ref fProject, value); }
        }

        [ModelDefault("AllowEdit", "False"), VisibleInDetailView(false), Browsable(false)]
        [Persistent("DepartmentId")]
        public Department Department
        {
            get { return fDepartment; }
            set { SetPropertyValue(nameof(Department), ref fDepartment, value); }
        }

        [Persistent("CurrencyId")]
        [SysaVelModule1Member(ModuleValue.MultiCurrency)]
        public Currencies Currency
        {
            get { return fCurrency; }
            set { SetPropertyValue(nameof(Currency), ref fCurrency, value); }
        }

        [XafDisplayName("Debit"), ImmediatePostData]
        public decimal DebitForeign
        {
            get { return fDebitForeign; }
            set { SetPropertyValue(nameof(DebitForeign), ref fDebitForeign, value); }
        }

        [XafDisplayName("Credit"), ImmediatePostData]
        public decimal CreditForeign
        {
            get { return fCreditForeign; }
            set { SetPropertyValue(nameof(CreditForeign), ref fCreditForeign, value); }
        }

        [XafDisplayName("Rate"), ModelDefault("EditMask", "N8"), ModelDefault("DisplayFormat", "#,0.00000000;(#,0.00000000); ")]
        [SysaVelModule1Member(ModuleValue.MultiCurrency)]
        public decimal CurrencyRate
        {
            get { return fCurrencyRate; }
            set { SetPropertyValue(nameof(CurrencyRate), ref fCurrencyRate, value); }
        }

        [Persistent("Debit"), ModelDefault("AllowEdit", "False")]
        public decimal DebitLocal
        {
            get
            {
                // While loading or saving, the stored value is returned untouched; at other times
                // each read recomputes and stores it. Example: DebitForeign 100 at rate 1.5 gives
                // 150.
                if (!IsLoading && !IsSaving) fDebit = DebitForeign * CurrencyRate;
                return fDebit;
            }
            set { SetPropertyValue(nameof(DebitLocal), ref fDebit, value); }
        }

        [Persistent("Credit"), ModelDefault("AllowEdit", "False")]
        public decimal CreditLocal
        {
            get
            {
                // Follows the same rule as DebitLocal, using CreditForeign.
                if (!IsLoading && !IsSaving) fCredit = CreditForeign * CurrencyRate;
                return fCredit;
            }
            set { SetPropertyValue(nameof(CreditLocal), ref fCredit, value); }
        }


        [VisibleInDetailView(false), ModelDefault("AllowEdit", "False"), DataSourceCriteria("IsActive = True")]
        [Persistent("CostCentreId")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue(nameof(CostCentre), ref fCostCentre, value); }
        }
        #endregion

        #region IAccountDetailItem implemented
        /// <summary>
        /// These fixed values are visible only through IAccountDetailItem, where the row reports
        /// zero amounts and no reference, document or position.
        /// </summary>
        string IAccountDetailItem.Description => "Opening Balance";

        string IAccountDetailItem.ReferenceNo => null;

        decimal IAccountDetailItem.Amount => 0;

        decimal IAccountDetailItem.AmountLocal => 0;

        /// <summary>
        /// Assignments are discarded, so the property always reads 0.
        /// </summary>
        decimal IAccountDetailItem.LocalOneCentsDiff { get => 0; set { } }

        int IAccountDetailItem.Pos => 0;

        IDocBase IAccountDetailItem.Doc => null;
        #endregion

    }
}
