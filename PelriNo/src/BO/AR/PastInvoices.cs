/*
 * A past sales invoice entered as an opening balance, holding one amount with a document-level tax
 * code and rate, plus hidden fields for migrated bad debt relief. On creation it is dated the day
 * before the system cutoff. It may also receive a default output tax code. Assigning TaxCode
 * copies the code's rate into the persisted TaxRate. That rate drives the calculated tax split of
 * TotalAmount. MigratedReliefTax derives, on each read, the tax share of a migrated relief amount
 * from a system tax code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;

using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.GL;
using PelriNo.BO.AR;
using PelriNo.BO.GST;
using PelriNo.Common;
using PelriNo.Calculators;
using PelriNo.Attributes;

namespace PelriNo.BO.AR
{
    // With IsTaxInclusive set, TotalAmount 55 and TaxRate 0.1, TaxTotalAmount is 55 - 55 / 1.1 = 5
    // and TaxExclusiveTotalAmount 50; without it, a TotalAmount of 50 gives tax 5 and
    // tax-exclusive 50; NetTotalAmount adds the two, 55 in both cases, and each Local figure
    // multiplies by CurrencyRate.
    [DefaultClassOptions, FriendlyKeyProperty("DocCode")]
    [ManagerPermissions("Navigate;Read"), SalesPermissions]
    [NavigationItem("AR"), ImageName("BO_Bill"), VisibleInReports]
    [CalculatedMember("TotalAmount", typeof(CurrencyCalculator), "Amount")]
    [CalculatedMember("TotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("SubtotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("SubtotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxTotalAmount", typeof(CurrencyCalculator), "Iif(IsTaxInclusive, TotalAmount - TotalAmount / (1 + TaxRate), TotalAmount * TaxRate)")]
    [CalculatedMember("TaxTotalAmountLocal", typeof(CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
    [CalculatedMember("TaxExclusiveTotalAmount", typeof(CurrencyCalculator), "Iif(IsTaxInclusive, TotalAmount - TaxTotalAmount, TotalAmount)")]
    [CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(CurrencyCalculator), "TaxExclusiveTotalAmount * CurrencyRate")]
    [CalculatedMember("NetTotalAmount", typeof(CurrencyCalculator), "TaxExclusiveTotalAmount + TaxTotalAmount")]
    [CalculatedMember("NetTotalAmountLocal", typeof(CurrencyCalculator), "NetTotalAmount * CurrencyRate")]
    [ModelDefault("IsCloneable", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [System.ComponentModel.DisplayName("Past Invoices")]
    [SysaVelStarterPackModule]
    [OnlineVideo(typeof(PastInvoices))]
    [SysaVelModule(ModuleValue.FinancialAccounting)]
    public class PastInvoices : Invoices, IOpeningBalance, ITaxableAccountPastDoc
    {
        private TaxCodes _TaxCode;
        private decimal _TaxRate;

        public PastInvoices(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();

            GSTSetting gstSetting = GSTSetting.GetInstance(this.Session);

            // ExpiryDate can only be at or below DateTime.MinValue when it equals it; the default
            // code is set only in that case and only when the goods and services or sales and
            // service tax module is enabled.
            if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GoodsServicesTax) ||
                SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.SalesTaxServiceTax)) && gstSetting.ExpiryDate <= DateTime.MinValue)
                this.TaxCode = TaxCodes.GetDefault(true, this.Session);

            // One day before the cutoff, so the invoice falls just ahead of the cutoff date.
            this.DocDate = AppData.GetCutoffDate(this.Session).AddDays(-1);
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // The rate is read from the code reloaded by Id in this Session; a null code resets
            // TaxRate to 0, which zeroes TaxTotalAmount and makes every total equal TotalAmount.
            if (propertyName == "TaxCode")
            {
                if (this.TaxCode != null)
                {
                    TaxCodes taxCode = this.Session.GetObjectByKey<TaxCodes>(this.TaxCode.Id);
                    this.TaxRate = taxCode.TaxRate;
                }
                else
                    TaxRate = 0;
            }
        }

        protected override List<string> GetObjectStatusValues()
        {
            // Starts from the base statuses and appends migrated bad debt relief and then SST bad
            // debt, in that order, when their flags are set.
            List<string> status = base.GetObjectStatusValues();

            if (this.IsMigratedBadDebtRelief)
                status.Add(CaptionHelper.GetDisplayText(ObjectStatus.BadDebtRelief));

            if (this.IsSSTBadDebt)
                status.Add(CaptionHelper.GetDisplayText(ObjectStatus.SSTBadDebt));

            return status;
        }

        [PersistentAlias("TotalAmount"), VisibleInListView(false), ImmediatePostData]
        public decimal Amount
        {
            get { return this.TotalAmount; }
            set
            {
                this.TotalAmount = value;
                base.RaisePropertyChangedEvent("Amount");
            }
        }

        [DataSourceCriteria("IsActive = True And IsOutputTax = True")]
        [Persistent("DocTaxCodeId"), ImmediatePostData, VisibleInListView(false), SysaVelMultipleModuleMember(ModuleValue.GoodsServicesTax, ModuleValue2.SalesTaxServiceTax)]
        [ExcelTemplateMember]
        public TaxCodes TaxCode
        {
            get { return this._TaxCode; }
            set { SetPropertyValue<TaxCodes>("TaxCode", ref this._TaxCode, value); }
        }

        [Persistent("DocTaxRate"), VisibleInListView(false), ModelDefault("AllowEdit", "false"), ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p"), EditorAlias("PercentagePropertyEditor"), SysaVelMultipleModuleMember(ModuleValue.GoodsServicesTax, ModuleValue2.SalesTaxServiceTax)]
        [ExcelTemplateMember(NumberFormat = "0.00%")]
        public decimal TaxRate
        {
            get { return this._TaxRate; }
            set { SetPropertyValue("TaxRate", ref this._TaxRate, value); }
        }

        // Hidden from both views and not editable; its value lives in the property store under
        // this name instead of in a backing field.
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false), VisibleInDetailView(false), SysaVelMultipleModuleMember(ModuleValue.GoodsServicesTax, ModuleValue2.SalesTaxServiceTax)]
        public Boolean IsMigratedBadDebtRelief
        {
            get { return this.GetPropertyValue<Boolean>("IsMigratedBadDebtRelief"); }
            set { this.SetPropertyValue<Boolean>("IsMigratedBadDebtRelief", value); }
        }

        // Treated as a tax-inclusive figure by MigratedReliefTax, which extracts its tax share;
        // zero or negative values yield no relief tax.
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false), VisibleInDetailView(false), SysaVelMultipleModuleMember(ModuleValue.GoodsServicesTax, ModuleValue2.SalesTaxServiceTax)]
        public decimal MigratedReliefAmount
        {
            get { return this.GetPropertyValue<decimal>("MigratedReliefAmount"); }
            set { this.SetPropertyValue<decimal>("MigratedReliefAmount", value); }
        }

        [NonPersistent]
        [Delayed]
        [ModelDefault("AllowEdit", "false"), VisibleInListView(false), VisibleInDetailView(false), SysaVelMultipleModuleMember(ModuleValue.GoodsServicesTax, ModuleValue2.SalesTaxServiceTax)]
        public decimal MigratedReliefTax
        {
            // Computed on every read and never stored: it stays 0 unless MigratedReliefAmount is
            // positive and an active system tax code matching the criteria has a positive rate;
            // then it is amount * rate / (1 + rate) rounded to two decimals, so 106 at rate 0.06
            // gives 6.36 / 1.06 = 6.00.
            get
            {
                decimal value = 0;

                if (this.MigratedReliefAmount > 0)
                {
                    TaxCodes zrl = this.Session.FindObject<TaxCodes>(CriteriaOperator.Parse("TaxDescription = 13 And IsActive = True And IsSystemData = True"));

                    if ((zrl != null) && (zrl.TaxRate > 0))
                    {
                        value = AdjustmentHelper.RoundUp((this.MigratedReliefAmount * zrl.TaxRate) / (1 + zrl.TaxRate), 2, MidpointRounding.AwayFromZero);
                    }
                }

                return value;
            }
        }

        // True only with a code set whose description is SVTD and whose own rate is positive; the
        // stored TaxRate is not consulted.
        public override Boolean HasServiceTax()
        {
            return ((this.TaxCode != null) && (this.TaxCode.TaxDescription == TaxDescription.SVTD) && (this.TaxCode.TaxRate > 0));
        }
    }
}
