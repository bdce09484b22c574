/*
 * A past customer debit note entered as an opening balance, with one amount plus a single
 * document-level tax code and rate. On creation it is dated the day before the system cutoff and
 * may take a default tax code. Assigning TaxCode copies that code's rate into the persisted
 * TaxRate. The calculated members use TaxRate to split TotalAmount into tax and tax-exclusive
 * parts, treating the amount as tax-inclusive or not according to IsTaxInclusive.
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
    // With TotalAmount 106, TaxRate 0.06 and IsTaxInclusive set, TaxTotalAmount is 106 - 106 /
    // 1.06 = 6 and the tax-exclusive total 100; an exclusive note of 100 gives tax 100 * 0.06 = 6
    // and tax-exclusive 100; either way NetTotalAmount is tax-exclusive plus tax, here 106.
    [DefaultClassOptions, FriendlyKeyProperty("DocCode")]
    [ManagerPermissions("Navigate;Read"), SalesPermissions]
    [NavigationItem("AR"), ImageName("BO_Note"), VisibleInReports]
    [CalculatedMember("TotalAmount", typeof(CurrencyCalculator), "Amount")]
    [CalculatedMember("TotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxExclusiveTotalAmount", typeof(CurrencyCalculator), "Iif(IsTaxInclusive, TotalAmount - TaxTotalAmount, TotalAmount)")]
    [CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(CurrencyCalculator), "TaxExclusiveTotalAmount * CurrencyRate")]
    [CalculatedMember("SubtotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("SubtotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxTotalAmount", typeof(CurrencyCalculator), "Iif(IsTaxInclusive, TotalAmount - TotalAmount / (1 + TaxRate), TotalAmount * TaxRate)")]
    [CalculatedMember("TaxTotalAmountLocal", typeof(CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
    [CalculatedMember("NetTotalAmount", typeof(CurrencyCalculator), "TaxExclusiveTotalAmount + TaxTotalAmount")]
    [CalculatedMember("NetTotalAmountLocal", typeof(CurrencyCalculator), "NetTotalAmount * CurrencyRate")]
    [ModelDefault("IsCloneable", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [System.ComponentModel.DisplayName("Past Customer Debit Notes")]
    [SysaVelStarterPackModule]
    [OnlineVideo(typeof(PastARDN))]
    [SysaVelModule(ModuleValue.FinancialAccounting)]
    public class PastARDN : ARDN, IOpeningBalance, ITaxableAccountPastDoc
    {
        private TaxCodes _TaxCode;
        private decimal _TaxRate;

        public PastARDN(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();

            GSTSetting gstSetting = GSTSetting.GetInstance(this.Session);

            // Because nothing is smaller than DateTime.MinValue, the date test holds only when
            // ExpiryDate equals MinValue; a default code is assigned only then and only with
            // either tax module enabled.
            if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GoodsServicesTax) ||
                SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.SalesTaxServiceTax)) && gstSetting.ExpiryDate <= DateTime.MinValue)
                this.TaxCode = TaxCodes.GetDefault(true, this.Session);

            this.DocDate = AppData.GetCutoffDate(this.Session).AddDays(-1);
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // The code is reloaded by Id through this object's Session before its rate is read;
            // clearing the code sets TaxRate to 0, which makes TaxTotalAmount zero in both
            // inclusive and exclusive forms and leaves the other totals equal to TotalAmount.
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
            // The list starts empty instead of from the base statuses, so the only status this
            // note reports is SST bad debt.
            List<string> status = new List<string>();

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

        // Holds a copy taken when TaxCode is assigned, so the totals use the rate stored with the
        // document rather than reading it through TaxCode.
        [Persistent("DocTaxRate"), VisibleInListView(false), ModelDefault("AllowEdit", "false"), ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p"), EditorAlias("PercentagePropertyEditor"), SysaVelMultipleModuleMember(ModuleValue.GoodsServicesTax, ModuleValue2.SalesTaxServiceTax)]
        [ExcelTemplateMember(NumberFormat = "0.00%")]
        public decimal TaxRate
        {
            get { return this._TaxRate; }
            set { SetPropertyValue("TaxRate", ref this._TaxRate, value); }
        }

        // Service tax applies only when a code is set, its description is SVTD and the code's own
        // rate, not the stored TaxRate, is above zero.
        public override Boolean HasServiceTax()
        {
            return ((this.TaxCode != null) && (this.TaxCode.TaxDescription == TaxDescription.SVTD) && (this.TaxCode.TaxRate > 0));
        }

        // Both interface members forward to the class's own DocCode and DocDate, so access through
        // either interface reads and writes the same values.
        string IDocBase.DocCode => this.DocCode;

        DateTime IDocDate.DocDate
        {
            get => this.DocDate;
            set => this.DocDate = value;
        }
    }
}
