/*
 * Holds a past bill with one amount and a document-level tax code and rate. On construction it may
 * default the tax code and dates the bill to the day before the cutoff. Changing TaxCode copies
 * that code's rate into the stored TaxRate, or sets it to 0 when the code is cleared. The
 * calculated members then split TotalAmount into tax and tax-exclusive parts, depending on
 * IsTaxInclusive.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GST;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;

namespace PelriNo.BO.AP
{
    // With TaxRate 0.07 and tax-inclusive TotalAmount 107, tax is 107 - 107 / 1.07 = 7 and
    // tax-exclusive is 100. If the amount is instead 100 tax-exclusive, tax is 7 and net is 107.
    // Local totals multiply these by CurrencyRate.
    [SysaVelStarterPackModule("")]
    [SysaVelModule(ModuleValue.ERP)]
    [NavigationItem("AP")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Past Bills")]
    [ImageName("BO_Bill")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [ModelDefault("IsCloneable", "True")]
    [DefaultClassOptions]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [FriendlyKeyProperty("DocCode")]
    [CalculatedMember("TotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "Amount")]
    [CalculatedMember("TotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxExclusiveTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "Iif(IsTaxInclusive, TotalAmount - TaxTotalAmount, TotalAmount)")]
    [CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TaxExclusiveTotalAmount * CurrencyRate")]
    [CalculatedMember("SubtotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("SubtotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "Iif(IsTaxInclusive, TotalAmount - TotalAmount / (1 + TaxRate), TotalAmount * TaxRate)")]
    [CalculatedMember("TaxTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
    [CalculatedMember("NetTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TaxExclusiveTotalAmount + TaxTotalAmount")]
    [CalculatedMember("NetTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "NetTotalAmount * CurrencyRate")]
    [OnlineVideo(typeof(PastBills))]
    public class PastBills : Bills, IOpeningBalance, ITaxableAccountPastDoc
    {
        public PastBills(Session session) : base(session) { }
        // Backing fields for the persisted TaxCode and TaxRate.
        private TaxCodes _TaxCode;
        private decimal _TaxRate;

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            GSTSetting gstSetting = GSTSetting.GetInstance(Session);
            // A default tax code is set only when ATS is enabled under either module value and the
            // GST expiry date is at or below DateTime.MinValue. Going through the TaxCode setter
            // makes OnChanged fill TaxRate.
            if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.ATS) || SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.ATS)) && gstSetting.ExpiryDate <= DateTime.MinValue)
                TaxCode = TaxCodes.GetDefault(false, Session);

            // Both dates are set to one day before the cutoff from AppData.GetCutoffDate.
            DocDate = PostingDate = AppData.GetCutoffDate(Session).AddDays(-1);
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // Only a TaxCode change touches TaxRate; other property changes leave it as stored.
            if (propertyName == "TaxCode")
            {
                if (TaxCode != null)
                {
                    // The rate is taken from the object this Session holds for the tax code's Id.
                    TaxCodes objTaxCode = Session.GetObjectByKey<TaxCodes>(TaxCode.Id);
                    TaxRate = objTaxCode.TaxRate;
                }
                else
                    TaxRate = 0;
            }
        }

        // The alias maps queries on Amount to TotalAmount, and ImmediatePostData pushes edits at
        // once so the calculated totals refresh.
        [PersistentAlias("TotalAmount")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public decimal Amount
        {
            get { return TotalAmount; }
            // Writes straight to TotalAmount, with no separate Amount notification raised here.
            set { TotalAmount = value; }
        }

        // Persisted as DocTaxCodeId; the lookup is limited to active input-tax codes that have no
        // class or a class other than the two excluded ones.
        [Persistent("DocTaxCodeId")]
        [VisibleInListView(false)]
        [DataSourceCriteria("IsActive = True And IsOutputTax = False And ((TaxClass != 'ATSSchemePurchase' And TaxClass != 'ImportedGoods') Or TaxClass Is Null)")]
        [SysaVelMultipleModuleMember(ModuleValue.ATS, ModuleValue2.ATS)]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue("TaxCode", ref _TaxCode, value); }
        }

        // The rate is read-only in the UI and formatted as a percentage; its value comes from
        // OnChanged.
        [Persistent("DocTaxRate")]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false"), ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p")]
        [SysaVelMultipleModuleMember(ModuleValue.ATS, ModuleValue2.ATS)]
        [ExcelTemplateMember(NumberFormat = "0.00%")]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate
        {
            get { return _TaxRate; }
            set { SetPropertyValue("TaxRate", ref _TaxRate, value); }
        }
    }
}
