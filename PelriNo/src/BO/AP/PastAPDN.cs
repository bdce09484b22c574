/*
 * Holds a past supplier debit note with one amount and a document-level tax code and rate. On
 * construction it may default the tax code and dates the note to the day before the cutoff.
 * Setting TaxCode copies that code's rate into the stored TaxRate. The class-level calculated
 * members then use TaxRate and IsTaxInclusive to split TotalAmount into tax-exclusive and tax
 * parts. The explicit interface members expose the inherited DocCode and DocDate through IDocBase
 * and IDocDate.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GST;
using PelriNo.BO.Others;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;

namespace PelriNo.BO.AP
{
    // With TaxRate 0.10 and tax-inclusive TotalAmount 110, tax is 110 - 110 / 1.1 = 10,
    // tax-exclusive is 100 and net is 110. If the amount is instead 100 tax-exclusive, tax is 10,
    // tax-exclusive stays 100 and net becomes 110.
    [SysaVelStarterPackModule("")]
    [SysaVelModule(ModuleValue.ERP)]
    [NavigationItem("AP")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Past Supplier Debit Notes")]
    [ImageName("BO_Note")]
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
    [OnlineVideo(typeof(PastAPDN))]
    public class PastAPDN : APDN, IOpeningBalance, ITaxableAccountPastDoc
    {
        public PastAPDN(Session session) : base(session) { }

        // Backing fields for the persisted TaxCode and TaxRate properties.
        private TaxCodes _TaxCode;
        private decimal _TaxRate;

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            GSTSetting gstSetting = GSTSetting.GetInstance(Session);
            // The default is applied only when ATS is enabled under either module enum and the GST
            // expiry date is at or below DateTime.MinValue. Assigning through the TaxCode setter
            // triggers OnChanged, which fills TaxRate.
            if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.ATS) || SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.ATS)) && gstSetting.ExpiryDate <= DateTime.MinValue)
                TaxCode = TaxCodes.GetDefault(false, Session);

            // Both dates are set one day before the cutoff date, placing the note ahead of it.
            DocDate = PostingDate = AppData.GetCutoffDate(Session).AddDays(-1);
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // TaxRate is written only here, so the stored rate stays as copied until TaxCode
            // changes again.
            if (propertyName == "TaxCode")
            {
                if (TaxCode != null)
                {
                    // The rate is read from the instance this document's Session holds for the tax
                    // code's key.
                    TaxCodes objTaxCode = Session.GetObjectByKey<TaxCodes>(TaxCode.Id);
                    TaxRate = objTaxCode.TaxRate;
                }
                else
                    TaxRate = 0;
            }
        }

        // ImmediatePostData posts edits at once, so the calculated totals that depend on
        // TotalAmount update while the user types.
        [PersistentAlias("TotalAmount")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public decimal Amount
        {
            get { return TotalAmount; }
            set
            {
                TotalAmount = value;
                RaisePropertyChangedEvent("Amount");
            }
        }

        // Stored in column DocTaxCodeId; the lookup offers only active, non-output tax codes whose
        // class is empty or outside the two excluded classes.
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

        // Not editable in the UI and shown as a percentage, so the only value it gets is the one
        // copied from TaxCode in OnChanged.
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
        #region IDocBase

        // Forwards the interface member to the inherited DocCode.
        string IDocBase.DocCode
        {
            get { return DocCode; }
        }

        // Reads and writes the inherited DocDate, so changes made through the interface land on
        // the document itself.
        DateTime IDocDate.DocDate
        {
            get { return DocDate; }
            set { DocDate = value; }
        }
        #endregion

    }
}
